/*
 * Each test drives the main window started on a fresh copy of the example workspace, whose BOOKS
 * model gets an extra trigger before start-up. The first test works the configuration panel's
 * list: it switches that trigger on through a wizard, adds a tool from a definition file and
 * removes a model. It then applies the changes and checks the saved workspace file, the rebuilt
 * managers and the data-source buttons. The second test adds a data-source folder from the strip's
 * context menu and then removes it, reading the DATASOURCE entries of the .xws after each step.
 * Each dialog is answered by a handler registered before the click that opens it.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using Xunit;

// The workspace settings as the main window offers them, on a copy of the example workspace:
// the configuration panel (Options) and the data-source folders (the data-source strip's menu).
[Collection("WinForms")]
public class SettingsTests : MainWindowTest
{
	public SettingsTests() : base(Path.Combine(Bin, "Example"), "Example.xws")
	{
		// The model file is edited before Start, so the loaded BOOKS model has a TELL trigger
		// fired after an edit; Replace changes nothing if the exact SHOW_NAME element text is
		// absent.
		string books = Path.Combine(dir, "Models", "BOOKS.xml");
		File.WriteAllText(books, File.ReadAllText(books).Replace("<ACTION NAME=\"SHOW_NAME\"/>",
			"<ACTION NAME=\"SHOW_NAME\"/><TRIGGER NAME=\"TELL\" EVENT=\"AFTEDIT\" ACTION=\"SHOW_NAME\" DESC=\"tell the name\"/>"));
		Start();
	}

	/// <summary>
	/// These are the button texts in strip order; as the second test expects, two folders that each
	/// hold BOOKSDB.XML give two BOOKSDB buttons.
	/// </summary>
	string[] Buttons
	{
		get { return Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>().Select(b => b.Text).ToArray(); }
	}

	// the configuration panel as the Options menu opens it
	[Fact]
	public void ConfigPanel_EditsTriggerSettings_AddsAToolRemovesAModel_AndApplyRestartsTheWorkspace()
	{
		Get<ToolStripMenuItem>("optionsToolStripMenuItem").PerformClick();
		ConfigPanel panel = main.OwnedForms.OfType<ConfigPanel>().Single();
		// This gives the newly shown panel a turn of the message loop before its list is read.
		Application.DoEvents();
		ListView list = (ListView)panel.Controls.Find("lstCfgGroup", true)[0];
		// This returns a group's item texts; each group ends with its "Add a new ..." entry.
		Func<string, string[]> group = g => list.Groups[g].Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		Assert.Equal(new[] { "Authors", "Books", "Add a new data manager" }, group("MODELS"));
		Assert.Equal(new[] { "Library tools", "Add a new tool" }, group("TOOLS"));
		Assert.Equal(new[] { "List view", "Vertical view", "Add a new renderer" }, group("RENDERERS"));
		Action<string> doubleClick = text =>
		{
			list.SelectedItems.Clear();
			list.Items.Cast<ListViewItem>().Single(i => i.Text == text).Selected = true;
			// OnDoubleClick is protected, so reflection raises the double-click a user would make
			// on the item just selected.
			typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
			Application.DoEvents();
		};

		// the model's trigger switched on in the wizard, kept in the profile
		WhenShown(f => { f.Controls.Find("pnlFields", true)[0].Controls.OfType<CheckBox>().Single().Checked = true; BaselineTests.Click(f, "btnOK"); });
		// The wizard opened for Books has a single checkbox, the TELL trigger; the profile keeps
		// it as "YES" under model name, then trigger name.
		doubleClick("Books");
		Assert.Equal("YES", ((Hashtable)Get<UserProfile>("Profile").ToolsConfig["BOOKS"])["TELL"]);

		// a tool from a folder of definitions, a model removed through the list's menu
		BaselineTests.PickFile(Path.GetFullPath(Path.Combine(Bin, "../../../DataLayer/Tools/echo.xtl")));
		// The file dialog this opens is answered with echo.xtl by the PickFile call above.
		doubleClick("Add a new tool");
		Assert.Contains("Echo", group("TOOLS"));
		list.SelectedItems.Clear();
		list.Items.Cast<ListViewItem>().Single(i => i.Text == "Authors").Selected = true;
		// The menu is shown first, so its first item acts on the selected "Authors" entry.
		list.ContextMenuStrip.Show(list, 10, 10);
		list.ContextMenuStrip.Items[0].PerformClick();
		Assert.Equal(new[] { "Books", "Add a new data manager" }, group("MODELS"));
		Assert.True(panel.Controls.Find("pnlConfirmChanges", true)[0].Visible);

		// The 20 ms sleep keeps a rewrite's timestamp distinguishable from this one.
		DateTime saved = File.GetLastWriteTimeUtc(Path.Combine(dir, "Example.xws"));
		System.Threading.Thread.Sleep(20);
		BaselineTests.Click(panel, "btnApply");
		Application.DoEvents();
		// Apply closes the panel and restarts the workspace: the .xws is rewritten and still
		// valid, echo.xtl is copied into Tools, and AUTHORS.xml is deleted.
		Assert.True(panel.IsDisposed);
		Assert.True(File.GetLastWriteTimeUtc(Path.Combine(dir, "Example.xws")) > saved);
		Assert.True(new WorkspaceDef(dir).IsValid);
		Assert.True(File.Exists(Path.Combine(dir, "Tools", "echo.xtl")));
		Assert.False(File.Exists(Path.Combine(dir, "Models", "AUTHORS.xml")));
		Assert.Equal(new[] { "BOOKS" }, Manager.DataManagers.Cast<DataManager>().Select(m => m.Name).ToArray());
		Assert.Equal(new[] { "ECHO", "LIBRARY" }, Manager.Tools.Cast<Tool>().Select(t => t.Name).OrderBy(n => n).ToArray());
		Assert.Equal(new[] { "BOOKSDB" }, Buttons);
		// The trigger setting survives the restart.
		Assert.Equal("YES", ((Hashtable)Get<UserProfile>("Profile").ToolsConfig["BOOKS"])["TELL"]);
	}

	// the data-source strip's right-click menu: a folder added, then removed
	[Fact]
	public void DataSourceFolders_AddedFromTheStripMenu_AreSavedInTheXws_AndRemovedWithTheirButtons()
	{
		string more = Path.Combine(dir, "More");
		Directory.CreateDirectory(more);
		// This makes a second folder holding a copy of the same data file.
		File.Copy(Path.Combine(dir, "Project", "BOOKSDB.XML"), Path.Combine(more, "BOOKSDB.XML"));
		ToolStripItemCollection menu = Get<ToolStrip>("toolStripDataSources").ContextMenuStrip.Items;
		// Each call reloads the .xws from disk and matches DATASOURCE by local name, whatever its
		// namespace.
		Func<XmlNodeList> sources = () => { var x = new XmlDocument(); x.Load(Path.Combine(dir, "Example.xws")); return x.DocumentElement.SelectNodes("*[local-name()='DATASOURCE']"); };

		// the folder typed in, no baseline chosen
		TestHelp.WhenShown("QueryBox", f => { All(f).OfType<TextBox>().First().Text = more; BaselineTests.Click(f, "btnOK"); });
		// The baseline dialog that follows the folder question is cancelled.
		TestHelp.WhenShown("DialogForm", f => BaselineTests.Click(f, "Cancel"));
		menu["menDataSourcesItem"].PerformClick();
		Assert.Equal(new[] { "AUTHORSDB", "BOOKSDB", "BOOKSDB" }, Buttons);
		// The .xws holds exactly one DATASOURCE entry, the new folder; the Project folder is not
		// among them.
		Assert.EndsWith("More", sources().Cast<XmlNode>().Single().InnerText);

		TestHelp.WhenShown("RemoveProjectPathsForm", f =>
		{
			((ListView)f.Controls.Find("lstProjects", true)[0]).Items.Cast<ListViewItem>().Single(i => i.Text.EndsWith("More")).Selected = true;
			// Removing the More folder takes away its BOOKSDB button and leaves the other one.
			BaselineTests.Click(f, "btnOk");
		});
		menu["menDataSourcesRemoveItem"].PerformClick();
		Assert.Empty(sources());
		Assert.Equal(new[] { "AUTHORSDB", "BOOKSDB" }, Buttons);
	}
}
