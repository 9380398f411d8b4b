using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using Xunit;

// The Baselines menu, the baseline view and the item history, driven on a copy of the
// BaselineExample workspace (the library in baselines First, closed, and Second, open).
[Collection("WinForms")]
public class BaselineTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "bl" + Guid.NewGuid().ToString("N"));
	Form1 main;

	public BaselineTests()
	{
		// the workspace beside the example whose models, tools and types it uses, as shipped
		string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		foreach (string ws in new[] { "Example", "BaselineExample" })
			foreach (string f in Directory.GetFiles(Path.Combine(bin, ws), "*", SearchOption.AllDirectories))
			{
				string to = dir + f.Substring(bin.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
	}

	public void Dispose()
	{
		if (main != null)
		{
			((Baseline)main.Baseline)?.Deactivate();
			main.Dispose();
		}
		Directory.Delete(dir, true);
	}

	string Project(string file)
	{
		return Path.Combine(dir, "BaselineExample", "Project", file);
	}

	void Open(string baseline = "Second")
	{
		string xws = Path.Combine(dir, "BaselineExample", "BaselineExample.xws");
		File.WriteAllText(xws, File.ReadAllText(xws).Replace("<BASELINE>Second<", "<BASELINE>" + baseline + "<"));
		main = new Form1(new WorkspaceDef(Path.GetDirectoryName(xws)));
		main.Show();
		Application.DoEvents();
	}

	// a modal dialog runs its own message loop: a timer on this thread acts on it once shown
	static void WhenShown(string formType, Action<Form> act)
	{
		var t = new Timer { Interval = 100 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == formType);
			if (f == null)
				return;
			t.Stop();
			act(f);
		};
		t.Start();
	}

	static void Click(Form f, string text)
	{
		foreach (Button b in All(f).OfType<Button>())
			if (b.Name == text || b.Text.Replace("&", "") == text)
			{
				b.PerformClick();
				return;
			}
		throw new Exception("no button " + text + " in " + f.Text);
	}

	static System.Collections.Generic.IEnumerable<Control> All(Control c)
	{
		foreach (Control x in c.Controls)
		{
			yield return x;
			foreach (Control y in All(x))
				yield return y;
		}
	}

	// the baseline property dialog: a name and a description, then OK
	static void Props(string name, string description)
	{
		WhenShown("BaselineProp", f =>
		{
			f.Controls.Find("txtName", true)[0].Text = name;
			f.Controls.Find("txtDescription", true)[0].Text = description;
			Click(f, "btnOK");
		});
	}

	ToolStripItem Menu(string name)
	{
		Assert.True(Shown(name), name + " is hidden");
		return Items(main.MainMenuStrip.Items).First(x => x.Name == name);
	}

	bool Shown(string name)
	{
		return Items(main.MainMenuStrip.Items).First(x => x.Name == name).Available;
	}

	static System.Collections.Generic.IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
	{
		foreach (ToolStripItem x in items)
		{
			yield return x;
			if (x is ToolStripDropDownItem d)
				foreach (ToolStripItem y in Items(d.DropDownItems))
					yield return y;
		}
	}

	static XmlElement Xml(string file)
	{
		var d = new XmlDocument();
		d.Load(file);
		return d.DocumentElement;
	}

	[Fact]
	public void CloseBaseline_MarksItClosedAndTheWorkspaceGoesOnInANewOneThatFollowsIt()
	{
		Open();
		WhenShown("ConfirmDataSources", f => { Props("Third", "After the second"); Click(f, "btnOk"); });
		Menu("menCloseBL").PerformClick();

		XmlElement second = Xml(Project("Second.xbl"));
		Assert.Equal("CLOSED", second.GetAttribute("STATE"));
		Assert.NotEqual("", second.GetAttribute("CLOSED_ON"));
		XmlElement third = Xml(Project("Third.xbl"));
		Assert.Equal("Second", third.GetAttribute("PARENT"));
		Assert.Equal("After the second", third["DESCRIPTION"].InnerText);
		Assert.True(File.Exists(Project("Third/BOOKSDB.XML")));
		Assert.Equal("Third", main.Baseline.Name);
		Assert.Equal("Second", main.Baseline.ParentBaseline.Name);
		Assert.EndsWith("Third", main.DatabaseManager.ProjectPath);
	}

	[Fact]
	public void StartBaseline_FromTheClosedOneWritesItsFileAndDataCopyAndTheWorkspaceWorksOnIt()
	{
		Open("First");
		Assert.False(Shown("menCloseBL"));
		WhenShown("MessageBoxForm", f => { Props("Extra", "From the first"); Click(f, "Yes"); });
		Menu("menStartBL").PerformClick();

		XmlElement extra = Xml(Project("Extra.xbl"));
		Assert.Equal("First", extra.GetAttribute("PARENT"));
		Assert.Equal("OPEN", extra.GetAttribute("STATE"));
		Assert.Equal(File.ReadAllText(Project("First/BOOKSDB.XML")), File.ReadAllText(Project("Extra/BOOKSDB.XML")));
		Assert.Equal("Extra", main.Baseline.Name);
		Assert.EndsWith("Extra", main.DatabaseManager.ProjectPath);
		Assert.True(Shown("menCloseBL"));
		Assert.False(Shown("menStartBL"));
	}

	[Fact]
	public void EditBaseline_RenamesItsFileAndFolderAndSaveKeepsTheNewDescription()
	{
		Open();
		Props("Renamed", "Second, renamed");
		Menu("menEditBL").PerformClick();
		Menu("menSave").PerformClick();

		Assert.False(File.Exists(Project("Second.xbl")));
		Assert.True(File.Exists(Project("Renamed/BOOKSDB.XML")));
		XmlElement renamed = Xml(Project("Renamed.xbl"));
		Assert.Equal("Renamed", renamed.GetAttribute("NAME"));
		Assert.Equal("Second, renamed", renamed["DESCRIPTION"].InnerText);
		Assert.Equal("Renamed", main.Baseline.Name);
	}
}
