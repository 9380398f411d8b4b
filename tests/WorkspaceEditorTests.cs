/*
 * Drives the main window through generating a workspace with the workspace editor tool, and checks
 * the outcome of a completed, a cancelled and a failed run. Each test starts from the base class's
 * copy of the editor's workspace. The tool's assembly is copied into its Tools folder and an empty
 * destination folder is made first. Generate holds the shared steps of selecting the workspace
 * item and clicking the tool's button, and each test passes it the handler that fills in or
 * dismisses the wizard. Each test then reads the last ActionProcess's status, and the completed
 * and cancelled tests also check the item's LASTGENERATION attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using ToolInterfaces;
using Xunit;

// The workspace editor's workspace as the program opens it: a workspace item is selected, the
// editor tool's action is run on it with a destination folder, and what it wrote opens.
[Collection("WinForms")]
public class WorkspaceEditorTests : MainWindowTest
{
	readonly string dest;

	public WorkspaceEditorTests() : base(Path.Combine(Bin, "EditorWorkspace"), "WorkspaceEditor.xws")
	{
		dest = dir + "out";
		// The copy overwrites, so a copy left from an earlier run does not make File.Copy throw.
		File.Copy(Path.Combine(Bin, "WorkspaceEditorTool.dll"), Path.Combine(dir, "Tools", "WorkspaceEditorTool.dll"), true);
		Directory.CreateDirectory(dest);
	}

	public override void Dispose()
	{
		base.Dispose();
		// The destination is deleted with everything in it, and the Kitchen profile file is
		// removed so it does not carry into the next test.
		Directory.Delete(dest, true);
		File.Delete(Path.Combine(UserProfile.ProfilesPath, "Kitchen.profile"));
	}

	static void Press(Form f, string text)
	{
		// Ampersands are stripped because WinForms button text uses them to mark access keys, so
		// "&OK" matches "OK"; First throws if no button has that text.
		All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
	}

	// starts the program on the editor's workspace, selects the workspace Kitchen as an explorer
	// does, and clicks the tool's button
	XmlNode Generate(Action<Form> wizard)
	{
		Start();
		XmlNode kitchen = Manager.GetNodeById("3,WORKSPACES");
		// The handler is called directly with a null sender and a one-item selection, as an
		// explorer's selection change would call it.
		main.DBExplorer_SelectionChanged(null, new IWorkspaceForm.SelectionEventArgs(new ArrayList { kitchen }));
		ToolStripItem btn = Get<ToolStripPanel>("TopToolStripPanel").Controls.OfType<ToolStrip>().Single(t => t.Name == "Workspace editor").Items["GENERATE_WORKSPACE"];
		// Checks that the selection enabled the button before it is clicked.
		Assert.True(btn.Enabled);
		// The wizard handler is registered before the click that shows the wizard.
		WhenShown(wizard);
		btn.PerformClick();
		return kitchen;
	}

	// the models' explorer, opened by its button, on the item type Recipe
	[Fact]
	public void TheModelsExplorer_OpensAnItemType()
	{
		Start();
		Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>().Single(b => b.Text == "MODELSDB").PerformClick();
		DBExplorer models = main.MdiChildren.OfType<DBExplorer>().Single();
		models.RootItem = Manager.GetNodeById("5,MODELS");
		Assert.Equal("Recipe", models.RootItem.Attributes["NAME"].Value);
	}

	[Fact]
	public void GenerateWorkspace_WritesTheSelectedWorkspace_WhichOpensWithItsModelAndReport()
	{
		XmlNode kitchen = Generate(f => { All(f).OfType<TextBox>().Single().Text = dest; Press(f, "OK"); });
		Assert.Equal(ExecutionStatus.Completed, ActionProcess.Processes.Cast<ActionProcess>().Last().Status);
		Assert.Equal(dest, kitchen.Attributes["LASTGENERATION"].Value);

		// the editor's changed data are left unsaved
		WhenShown(f => Press(f, "No"));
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
		Assert.Null(query.Attributes["TYPE"]);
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
		// The destination must still be empty, and LASTGENERATION keeps its empty value.
		Assert.Empty(Directory.GetFileSystemEntries(dest));
		Assert.Equal("", kitchen.Attributes["LASTGENERATION"].Value);
	}

	[Fact]
	public void GenerateWorkspace_WhereNoFolderCanBeMade_FailsWithAnErrorShown()
	{
		string file = Path.Combine(dest, "file");
		// A file takes the path given as the destination, so no folder can be made there.
		File.WriteAllText(file, "");
		string shown = null;
		Generate(f =>
		{
			All(f).OfType<TextBox>().Single().Text = file;
			Press(f, "OK");
			// Registered inside the wizard handler after OK, so it answers the error message shown
			// next and records that message's caption for the check below.
			WhenShown(g => { shown = g.Text; Press(g, "OK"); });
		});
		Assert.Equal(ExecutionStatus.Failed, ActionProcess.Processes.Cast<ActionProcess>().Last().Status);
		Assert.Equal("WorkspaceEditor", shown);
	}
}
