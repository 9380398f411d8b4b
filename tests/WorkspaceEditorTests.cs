using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using ToolInterfaces;
using Xunit;

// The workspace editor's workspace as the program opens it: a workspace item is selected, the
// editor tool's action is run on it with a destination folder, and what it wrote opens.
[Collection("WinForms")]
public class WorkspaceEditorTests : IDisposable
{
	static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
	readonly string dir = Path.Combine(Path.GetTempPath(), "we" + Guid.NewGuid().ToString("N"));
	readonly string dest;
	Form1 main;

	// the profiles and recent workspaces of the tests are kept apart from the user's (Mono's ApplicationData)
	static WorkspaceEditorTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "editor-tests"));
	}

	public WorkspaceEditorTests()
	{
		dest = dir + "out";
		Copy(Path.Combine(Bin, "EditorWorkspace"), dir);
		File.Copy(Path.Combine(Bin, "WorkspaceEditorTool.dll"), Path.Combine(dir, "Tools", "WorkspaceEditorTool.dll"), true);
		Directory.CreateDirectory(dest);
		// a profile of its own for this copy
		XmlDocument x = new XmlDocument();
		x.Load(Path.Combine(dir, "WorkspaceEditor.xws"));
		x.DocumentElement.SetAttribute("ID", Path.GetFileName(dir));
		x.Save(Path.Combine(dir, "WorkspaceEditor.xws"));
		// the schemas ship beside the program's exe; here the exe is the SDK's test host
		foreach (string xsd in Directory.GetFiles(Bin, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(xsd))))
				File.Copy(xsd, Path.Combine(Application.StartupPath, Path.GetFileName(xsd)));
	}

	public void Dispose()
	{
		if (main != null && !main.IsDisposed)
		{
			foreach (DataSource ds in Manager.DataManagers.Cast<DataManager>().SelectMany(m => m.Databases.Cast<DataSource>()))
				ds.DataChanged = false;
			main.Close();
			// the window's handlers of the processes' static events go with it
			ActionProcess.OnProcessStatusChanged -= main.ProcessEventsHandler;
			ActionProcess.OnProcessProgressChanged -= main.ProcessEventsHandler;
		}
		Directory.Delete(dir, true);
		Directory.Delete(dest, true);
		foreach (string id in new[] { Path.GetFileName(dir), "Kitchen" })
			File.Delete(Path.Combine(UserProfile.ProfilesPath, id + ".profile"));
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	T Get<T>(string name)
	{
		return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
	}

	GeneralManager Manager { get { return Get<GeneralManager>("Manager"); } }

	static IEnumerable<Control> All(Control c)
	{
		foreach (Control x in c.Controls)
		{
			yield return x;
			foreach (Control y in All(x))
				yield return y;
		}
	}

	// the action's wizard is modal: a timer on this thread answers it
	static void WhenShown(Action<Form> act)
	{
		var t = new Timer { Interval = 100 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Visible && w.Modal);
			if (f == null)
				return;
			t.Stop();
			act(f);
		};
		t.Start();
	}

	static void Press(Form f, string text)
	{
		All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
	}

	// starts the program on the editor's workspace, selects the workspace Kitchen as an explorer
	// does, and clicks the tool's button
	XmlNode Generate(Action<Form> wizard)
	{
		main = Startup.CreateMainForm(new[] { dir });
		main.Show();
		Application.DoEvents();
		XmlNode kitchen = Manager.GetNodeById("3,WORKSPACES");
		main.DBExplorer_SelectionChanged(null, new IWorkspaceForm.SelectionEventArgs(new ArrayList { kitchen }));
		ToolStripItem btn = Get<ToolStripPanel>("TopToolStripPanel").Controls.OfType<ToolStrip>().Single(t => t.Name == "Workspace editor").Items["GENERATE_WORKSPACE"];
		Assert.True(btn.Enabled);
		WhenShown(wizard);
		btn.PerformClick();
		return kitchen;
	}

	[Fact]
	public void GenerateWorkspace_WritesTheSelectedWorkspace_WhichOpensWithItsModelAndReport()
	{
		XmlNode kitchen = Generate(f => { All(f).OfType<TextBox>().Single().Text = dest; Press(f, "OK"); });
		Assert.Equal(ExecutionStatus.Completed, ActionProcess.Processes.Cast<ActionProcess>().Last().Status);
		Assert.Equal(dest, kitchen.Attributes["LASTGENERATION"].Value);

		main.RunWorkspace(dest);
		Assert.Equal("Kitchen", main.Text);
		DataManager recipes = (DataManager)Manager.GetModel("RECIPES");
		XmlNode recipe = recipes.GetModelByName("RECIPE");
		Assert.Equal("Recipe", recipe.Attributes["NAME"].Value);
		Assert.Equal(new[] { "NAME", "COURSE" }, recipe.SelectNodes("zenrovex:ATTRIBUTE/@NAME", DataManager.NamespaceManager).Cast<XmlNode>().Select(a => a.Value));
		Assert.Equal(3, recipe.SelectNodes("zenrovex:ATTRIBUTE/zenrovex:ENUM", DataManager.NamespaceManager).Count);
		// the item's rule is kept, without the editor's ID and TYPE
		XmlNode query = recipe.SelectSingleNode("zenrovex:QUERY", DataManager.NamespaceManager);
		Assert.Equal("//RECIPE[@COURSE='DESSERT']", query.Attributes["XPATH"].Value);
		Assert.Null(recipe.Attributes["TYPE"]);
		Report report = Manager.Reports.Cast<Report>().Single();
		Assert.Equal("Recipes by course", report.Name);
		Assert.Equal("//RECIPE[@COURSE='%%COURSE%%']", report.Query);
		Assert.Equal("COURSE", ((Parameters.IParameter)report.Parameters[0]).Name);
	}

	[Fact]
	public void GenerateWorkspace_CancelledInTheWizard_WritesNothing()
	{
		XmlNode kitchen = Generate(f => Press(f, "Cancel"));
		Assert.Equal(ExecutionStatus.Cancelled, ActionProcess.Processes.Cast<ActionProcess>().Last().Status);
		Assert.Empty(Directory.GetFileSystemEntries(dest));
		Assert.Equal("", kitchen.Attributes["LASTGENERATION"].Value);
	}

	[Fact]
	public void GenerateWorkspace_WhereNoFolderCanBeMade_FailsWithAnErrorShown()
	{
		string file = Path.Combine(dest, "file");
		File.WriteAllText(file, "");
		string shown = null;
		Generate(f =>
		{
			All(f).OfType<TextBox>().Single().Text = file;
			Press(f, "OK");
			WhenShown(g => { shown = g.Text; Press(g, "OK"); });
		});
		Assert.Equal(ExecutionStatus.Failed, ActionProcess.Processes.Cast<ActionProcess>().Last().Status);
		Assert.Equal("WorkspaceEditor", shown);
	}
}
