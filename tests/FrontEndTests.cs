using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using Xunit;

// The main window as Startup builds it on a copy of the example workspace, driven through its
// menus and toolbar buttons; the modal dialogs it opens are answered by a timer.
[Collection("WinForms")]
public class FrontEndTests : MainWindowTest
{
	public FrontEndTests() : base(Path.Combine(Bin, "Example"), "Example.xws")
	{
		Directory.CreateDirectory(Path.Combine(dir, "Types"));
		File.Copy(Path.Combine(Bin, "FolderTypeHandler.dll"), Path.Combine(dir, "Types", "FOLDER.dll"));
		File.Copy(Path.Combine(Bin, "ItemTypeHandler.dll"), Path.Combine(dir, "Types", "ITEM.dll"));
	}

	public override void Dispose()
	{
		base.Dispose();
		// the handlers of the other windows of the processes' static events go too
		foreach (string e in new[] { "OnProcessProgressChanged", "OnProcessStatusChanged" })
		{
			FieldInfo f = typeof(ActionProcess).GetField(e, BindingFlags.NonPublic | BindingFlags.Static);
			Delegate d = (Delegate)f.GetValue(null);
			foreach (Delegate h in d == null ? new Delegate[0] : d.GetInvocationList())
				if (h.Target is Form1)
					d = Delegate.Remove(d, h);
			f.SetValue(null, d);
		}
	}

	// each test's workspace has an ID of its own, so a profile of its own
	static void SetXws(string d, string attr, string value)
	{
		XmlDocument x = new XmlDocument();
		x.Load(Path.Combine(d, "Example.xws"));
		x.DocumentElement.SetAttribute(attr, value);
		x.Save(Path.Combine(d, "Example.xws"));
	}

	Form1 Start(params string[] args)
	{
		main = Startup.CreateMainForm(args);
		main.Show();
		Application.DoEvents();
		return main;
	}

	ToolStripMenuItem Menu(string name) { return Get<ToolStripMenuItem>(name); }
	string Xws(string d) { return Path.Combine(d, "Example.xws"); }
	ToolStrip ActionStrip() { return Get<ToolStripPanel>("TopToolStripPanel").Controls.OfType<ToolStrip>().Single(t => t.Name == "Library tools"); }

	// a second workspace beside the first, named "Library 2"
	string Second()
	{
		string d2 = dir + "b";
		Copy(dir, d2);
		SetXws(d2, "NAME", "Library 2");
		SetXws(d2, "ID", Path.GetFileName(d2));
		return d2;
	}

	static void Press(Form f, string text)
	{
		All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
	}

	// answers the open-file dialog with a file
	static void OpenFile(string file, List<string> startDir = null)
	{
		WhenShown(f =>
		{
			if (startDir != null)
				startDir.Add(All(f).First(c => c.GetType().Name == "DirComboBox").Text);
			All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
			Press(f, "Open");
		});
	}

	// answers the folder browser with a folder
	static void OpenFolder(string folder, Action<Form> then = null)
	{
		WhenShown(f =>
		{
			Control tree = All(f).First(c => c.GetType().Name == "FolderBrowserTreeView");
			((FolderBrowserDialog)tree.GetType().GetField("parentDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree)).SelectedPath = folder;
			Press(f, "OK");
			if (then != null)
				WhenShown(then);
		});
	}

	[Fact]
	public void Start_OpensTheExampleWithTitleSourcesActionStripsMenuAndStatus()
	{
		Start(dir);
		Assert.Equal("Library", main.Text);
		Assert.Equal(new[] { "AUTHORSDB", "BOOKSDB" }, Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>().Select(i => i.Text).OrderBy(s => s));
		ToolStrip actions = ActionStrip();
		Assert.Equal("SHOW_NAME", actions.Items[0].Name);
		Assert.Equal("Show the name", Menu("actionsToolStripMenuItem").DropDownItems[0].Text);
		Assert.Equal(8, Get<MenuStrip>("menuStrip1").Items.Count);
		Assert.False(Menu("menBaselines").Available);
		Assert.Equal("Done", Get<ToolStripStatusLabel>("mainStatusLbl").Text);
		Assert.Equal(Xws(dir), Startup.RecentWorkspaces[0]);
	}

	// the FOLDER and ITEM field types come from the Types folder of the workspace started
	[Fact]
	public void Start_LoadsTheFolderAndItemFieldTypesOfTheWorkspace()
	{
		// those an earlier test loaded are forgotten
		typeof(Parameters.ParametersManager).GetField("ExternalTypes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Start(dir);
		DataManager books = (DataManager)Manager.GetModel("BOOKS");
		Parameters.IParameter place = Parameters.ParametersManager.BuildParameter(books.GetAttributeDef("BOOK", "PLACE"));
		Parameters.IParameter writer = Parameters.ParametersManager.BuildParameter(books.GetAttributeDef("BOOK", "WRITER"));
		place.RestoreValueFromItem(Manager.GetNodeById("3,BOOKS"));
		writer.RestoreValueFromItem(Manager.GetNodeById("3,BOOKS"));
		Assert.Equal(@"\\Books\Shelf", place.FormControl.Controls[0].Text);
		Assert.Equal(@"\\Authors\Writers\Ada Lovelace", writer.FormControl.Controls.OfType<ListView>().Single().Items[0].Text);
	}

	[Fact]
	public void Start_WithoutArgumentReopensTheLastWorkspace_AndAnXwsArgumentOpensIt()
	{
		string d2 = Second();
		try
		{
			Start(Xws(d2)).Close();
			Start();
			Assert.Equal("Library 2", main.Text);
		}
		finally
		{
			main.Close();
			Directory.Delete(d2, true);
		}
	}

	[Fact]
	public void Start_WithNoWorkspaceYet_TheManagerLogsToTheSystemLogbook()
	{
		// as on a first run: no argument, no recent workspace, no system logbook yet
		LogManager.LogBook kept = WorkspaceDef.SystemLogbook;
		WorkspaceDef.SystemLogbook = null;
		Startup.RecentWorkspaces.Clear();
		try
		{
			Start();
			Assert.NotNull(Manager.SystemLogBook);
			// no workspace, no baseline: the Baselines menu, whose entries work on one, is hidden
			Assert.False(Menu("menBaselines").Available);
		}
		finally
		{
			WorkspaceDef.SystemLogbook.Dispose();
			WorkspaceDef.SystemLogbook = kept;
		}
	}

	[Fact]
	public void OpenSwitchAndReopenRecentWorkspaces()
	{
		string d2 = Second();
		try
		{
			Startup.LastWorkspaceDefPath = null;
			Start(dir);
			OpenFile(Xws(d2));
			Get<ToolStripButton>("btnOpenWrkspc").PerformClick();
			Assert.Equal("Library 2", main.Text);
			Assert.Equal(2, Get<ToolStrip>("toolStripDataSources").Items.Count);
			Assert.True(ActionStrip().Items[0].Visible);
			Assert.Equal(Xws(d2), Startup.LastWorkspaceDefPath);

			OpenFolder(dir);
			Menu("menSwitchWrkSpc").PerformClick();
			Assert.Equal("Library", main.Text);

			// the File menu lists the other workspace after its nine fixed entries and a separator
			ToolStripItem recent = Menu("menFile").DropDownItems[10];
			Assert.Equal(Xws(d2), recent.Text);
			recent.PerformClick();
			Assert.Equal("Library 2", main.Text);
			Get<ToolStripSplitButton>("btnSwitchWorkspace").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == Xws(dir)).PerformClick();
			Assert.Equal("Library", main.Text);
		}
		finally
		{
			main.Close();
			Directory.Delete(d2, true);
		}
	}

	[Fact]
	public void OpenWorkspaceDialog_StartsInTheFolderOfTheLastDefinitionOpened()
	{
		Startup.LastWorkspaceDefPath = null;
		Start(dir);
		var seen = new List<string>();
		OpenFile(Xws(dir), seen);
		Menu("toolStripMenuItem2").PerformClick();
		OpenFile(Xws(dir), seen);
		Menu("toolStripMenuItem2").PerformClick();
		Assert.Equal(Path.GetFileName(dir), seen[1]);
	}

	[Fact]
	public void DataSourceButton_OpensThatSourcesExplorer()
	{
		Start(dir);
		Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>().Single(i => i.Text == "BOOKSDB").PerformClick();
		DBExplorer ex = (DBExplorer)main.MdiChildren.Single();
		Assert.Equal("Books", ex.Text);
		Assert.Equal("BOOKS", ((DataManager)ex.Database.Manager).Name);
	}

	[Fact]
	public void Save_WritesChangedData_AndQuittingOrSwitchingAsksToSave_QuittingThenToStopProcesses()
	{
		Start(dir);
		XmlNode book = Manager.GetNodeById("3,BOOKS");
		DataSource books = Manager.GetDatabase(book).SourceHandler;
		book.Attributes["NAME"].Value = "Saved by the menu";
		books.DataChanged = true;
		Menu("menSave").PerformClick();
		Assert.Contains("Saved by the menu", File.ReadAllText(Path.Combine(dir, "Project", "BOOKSDB.XML")));
		book.Attributes["NAME"].Value = "Saved by the button";
		books.DataChanged = true;
		Get<ToolStripButton>("btnSaveProject").PerformClick();
		Assert.Contains("Saved by the button", File.ReadAllText(Path.Combine(dir, "Project", "BOOKSDB.XML")));

		book.Attributes["NAME"].Value = "Not saved";
		books.DataChanged = true;
		WhenShown(f => Press(f, "Cancel"));
		main.Close();
		Assert.False(main.IsDisposed);
		// so does switching workspace: Cancel keeps the changed data
		OpenFolder(dir, f => Press(f, "Cancel"));
		Menu("menSwitchWrkSpc").PerformClick();
		Assert.Same(book, Manager.GetNodeById("3,BOOKS"));

		// a running process: Cancel keeps the window, OK lets it close after saving nothing
		ActionProcess running = (ActionProcess)FormatterServices.GetUninitializedObject(typeof(ActionProcess));
		running.Status = ExecutionStatus.Running;
		ActionProcess.Processes.Add(running);
		try
		{
			WhenShown(f => { Press(f, "No"); WhenShown(g => Press(g, "Cancel")); });
			main.Close();
			Assert.False(main.IsDisposed);
			WhenShown(f => { Press(f, "No"); WhenShown(g => Press(g, "OK")); });
			main.Close();
			Assert.True(main.IsDisposed);
		}
		finally
		{
			ActionProcess.Processes.Remove(running);
		}
		Assert.DoesNotContain("Not saved", File.ReadAllText(Path.Combine(dir, "Project", "BOOKSDB.XML")));
	}

	[Fact]
	public void UndoAndRedo_FromTheEditMenuTheButtonsAndTheirLists()
	{
		Start(dir);
		// nothing to undo nor redo yet: the menu's entries are off, as the buttons are
		Assert.False(Menu("undoToolStripMenuItem").Enabled || Menu("redoToolStripMenuItem").Enabled);
		XmlNode book = Manager.GetNodeById("3,BOOKS");
		foreach (string name in new[] { "First", "Second" })
		{
			Manager.StartUserOperation("Rename to " + name);
			book.Attributes["NAME"].Value = name;
			Manager.EndUserOperation();
		}
		ListBox undo = Get<ListBox>("lstUndo"), redo = Get<ListBox>("lstRedo");
		Assert.Equal(new object[] { "Rename to Second", "Rename to First" }, undo.Items.Cast<object>());

		Menu("undoToolStripMenuItem").PerformClick();
		Assert.Equal("First", book.Attributes["NAME"].Value);
		Get<ToolStripSplitButton>("btnRedo").PerformButtonClick();
		Assert.Equal("Second", book.Attributes["NAME"].Value);

		// the second entry of the undo list undoes both operations
		undo.SelectedIndex = 1;
		typeof(Form1).GetMethod("lstUndo_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { undo, EventArgs.Empty });
		Assert.Equal("Notes on the engine", book.Attributes["NAME"].Value);
		Assert.False(Get<ToolStripSplitButton>("btnUndo").Enabled);
		Assert.Equal(2, redo.Items.Count);
		Menu("redoToolStripMenuItem").PerformClick();
		Assert.Equal("First", book.Attributes["NAME"].Value);

		// a new operation drops what was left to redo, from the list and the menu too
		Manager.StartUserOperation("Rename to Third");
		book.Attributes["NAME"].Value = "Third";
		Manager.EndUserOperation();
		Assert.Empty(redo.Items);
		Assert.False(Menu("redoToolStripMenuItem").Enabled);
		// a workspace opened anew (its changes left unsaved) has nothing to undo
		OpenFolder(dir, f => Press(f, "No"));
		Menu("menSwitchWrkSpc").PerformClick();
		Assert.Empty(undo.Items);
		Assert.False(Menu("undoToolStripMenuItem").Enabled);
	}

	[Fact]
	public void Help_About_AndToolstripLook()
	{
		Start(dir);
		// Mono's Help.ShowHelp runs MONO_HELP_VIEWER on the workspace's HELPFILE; without one an error box says so
		string viewer = Path.Combine(dir, "viewer.sh"), seen = Path.Combine(dir, "seen.txt");
		File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + seen + ".tmp; mv " + seen + ".tmp " + seen + "\n");
		System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
		Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
		Menu("helpContextToolStripMenuItem").PerformClick();
		for (int i = 0; i < 100 && !File.Exists(seen); i++)
			System.Threading.Thread.Sleep(50);
		Assert.Equal(Path.Combine(dir, "Help.html"), Path.GetFullPath(File.ReadAllText(seen).Trim()));
		Get<WorkspaceDef>("Workspace").HelpFile = null;
		string shown = null;
		WhenShown(f => { shown = f.Text; Press(f, "OK"); });
		Menu("helpContextToolStripMenuItem").PerformClick();
		Assert.Equal("No Help File", shown);

		WhenShown(f => { shown = f.Controls.Find("fldName", true)[0].Text; Press(f, "Ok"); });
		Menu("aboutToolStripMenuItem").PerformClick();
		Assert.Equal("Library", shown);

		// the strip's style menu and the strips menu of the toolstrip panel
		ToolStrip actions = ActionStrip();
		actions.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Text only").PerformClick();
		Assert.Equal(ToolStripItemDisplayStyle.Text, actions.Items[0].DisplayStyle);
		ContextMenuStrip strips = Get<ContextMenuStrip>("ToolsContextMenu");
		ToolStripMenuItem entry = (ToolStripMenuItem)strips.Items.Cast<ToolStripItem>().Single(i => i.Text == "Library tools");
		// Mono's PerformClick raises no ItemClicked, which a click with the mouse does
		typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(strips, new object[] { new ToolStripItemClickedEventArgs(entry) });
		Assert.False(actions.Visible);
	}

	[Fact]
	public void WindowArrangement_TileCascadeMinimizeAll()
	{
		Start(dir);
		ToolStrip sources = Get<ToolStrip>("toolStripDataSources");
		sources.Items[0].PerformClick();
		sources.Items[1].PerformClick();
		Menu("tileVerticalyToolStripMenuItem").PerformClick();
		Assert.Equal(main.MdiChildren[0].Top, main.MdiChildren[1].Top);
		Assert.NotEqual(main.MdiChildren[0].Left, main.MdiChildren[1].Left);
		Menu("cascadeToolStripMenuItem").PerformClick();
		Assert.NotEqual(main.MdiChildren[0].Top, main.MdiChildren[1].Top);
		Menu("minimizeAllToolStripMenuItem").PerformClick();
		Assert.All(main.MdiChildren, c => Assert.Equal(FormWindowState.Minimized, c.WindowState));
	}

	[Fact]
	public void ToolstripLook_IsKeptInTheProfileForTheNextStart()
	{
		Start(dir);
		ToolStrip actions = ActionStrip();
		actions.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Icon only").PerformClick();
		main.Close();

		Start(dir);
		actions = ActionStrip();
		Assert.Equal(ToolStripItemDisplayStyle.Image, actions.Items[0].DisplayStyle);
	}
}
