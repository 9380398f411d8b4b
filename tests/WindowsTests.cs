using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;
using LogManager;
using Parameters;
using ToolInterfaces;
using Xunit;

// The dialogs and windows the front end opens, driven as their callers open them; modal dialogs
// are answered from a timer on the test's thread.
[Collection("WinForms")]
public class WindowsTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "win" + Guid.NewGuid().ToString("N"));
	GeneralManager gm;
	App app = new App();

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	// a copy of the data layer's workspace, loaded as the program starts one
	void Load()
	{
		Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../DataLayer"), dir);
		foreach (string x in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(x))))
				File.Copy(x, Path.Combine(Application.StartupPath, Path.GetFileName(x)));
		var quiet = new LogbookWriter();
		quiet.SetQuietMode(true);
		WorkspaceDef.SystemLogger = quiet;
		var ws = new WorkspaceDef(dir);
		gm = new GeneralManager(app, WorkspaceDef.SystemLogbook);
		app.Man = gm;
		WorkspaceDef.Workspace = app;
		gm.LoadDataModels(ws.ModelsPath);
		gm.LoadTools(ws.ToolsPath);
		gm.LoadReports(ws.ReportsPath);
		gm.LoadProject(ws.ProjectDataPath);
	}

	XmlNode Node(string id)
	{
		return gm.GetNodeById(id);
	}

	DataManager Prj
	{
		get { return (DataManager)gm.GetModel("PRJ"); }
	}

	// the field of row i of a fields table (a label, then its field)
	static Control Field(Control c, string table, int i)
	{
		return Find<TableLayoutPanel>(c, table).Controls[2 * i + 1];
	}
	static T Find<T>(Control c, string name) where T : Control
	{
		return (T)c.Controls.Find(name, true)[0];
	}

	static void Click(Control c, string name)
	{
		Find<Button>(c, name).PerformClick();
	}

	// lets the window's thread run until cond holds
	static void Pump(Func<bool> cond)
	{
		for (int i = 0; i < 500 && !cond(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		Assert.True(cond());
	}

	static void WhenShown(string formType, Action<Form> act)
	{
		var t = new System.Windows.Forms.Timer { Interval = 50 };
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

	// the logbook window as Form1.menLogFrm_Click opens it, on the profile's logbooks
	static LogBookBrowser Browser(ArrayList books, string logger)
	{
		var b = new LogBookBrowser(new ArrayList { "Export items" }, new ArrayList { logger }, books);
		b.Show();
		return b;
	}

	[Fact]
	public void LogBookBrowser_ShowsTheMessagesOfALogbook_AndCreatesANewOne()
	{
		string who = "W" + Guid.NewGuid().ToString("N");
		var books = new ArrayList { new LogBook { Name = "errors", Levels = (int)ErrorLevel.Error, Logger = who, ActionName = "" } };
		LogBookBrowser b = Browser(books, who);
		try
		{
			LogBook.Add(new LogMessage(ErrorLevel.Error, "disk full") { LoggedBy = who });
			ListView errors = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
			Pump(() => errors.VirtualListSize == 1);
			Assert.Equal("disk full", errors.Items[0].SubItems[1].Text);
			Assert.Equal("ERR", errors.Items[0].ImageKey);

			WhenShown("LogBookDialog", d =>
			{
				Find<TextBox>(d, "fldName").Text = "warnings";
				Find<CheckBox>(d, "chkError").Checked = false;
				Find<ComboBox>(d, "cmbLogger").SelectedIndex = 0;
				Click(d, "btnCreate");
			});
			Click(b, "btnNew");
			Assert.Equal(2, books.Count);
			Assert.Equal("warnings", ((LogBook)books[1]).Name);
			TabPage page = Find<TabControl>(b, "tabLogbooks").SelectedTab;
			Assert.Equal("warnings", page.Text);
			LogBook.Add(new LogMessage(ErrorLevel.Warning, "low memory") { LoggedBy = who });
			LogBook.Add(new LogMessage(ErrorLevel.Error, "again") { LoggedBy = who });
			ListView warnings = (ListView)page.Controls[0];
			Pump(() => warnings.VirtualListSize == 1 && errors.VirtualListSize == 2);
			Assert.Equal("low memory", warnings.Items[0].SubItems[1].Text);
		}
		finally
		{
			b.Close();
			foreach (LogBook l in books)
				l.Deactivate();
		}
	}

	[Fact]
	public void LogBookBrowser_EditsALogbook_AndRefillsItsList()
	{
		string who = "W" + Guid.NewGuid().ToString("N");
		var books = new ArrayList { new LogBook { Name = "all", Levels = 255, Logger = who, ActionName = "" } };
		LogBookBrowser b = Browser(books, who);
		try
		{
			LogBook.Add(new LogMessage(ErrorLevel.Error, "e1") { LoggedBy = who });
			LogBook.Add(new LogMessage(ErrorLevel.Info, "i1") { LoggedBy = who });
			ListView lst = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
			Pump(() => lst.VirtualListSize == 2);

			WhenShown("LogBookDialog", d =>
			{
				Find<CheckBox>(d, "chkError").Checked = false;
				Find<CheckBox>(d, "chkFillWithMess").Checked = true;
				Click(d, "btnCreate");
			});
			Click(b, "btnEdit");
			Pump(() => lst.VirtualListSize == 1);
			Assert.Equal("i1", lst.Items[0].SubItems[1].Text);
			Assert.Single(books);
		}
		finally
		{
			b.Close();
			foreach (LogBook l in books)
				l.Deactivate();
		}
	}

	// the workspace as Form1 gives it to the windows and the actions
	class App : IWorkspace
	{
		public GeneralManager Man;
		public XmlNode Shown;
		public event IWorkspace.BaselineEventHandler BaselineChanged, BaselineReferenceChanged;
		public event IWorkspace.AccessRightsEventHandler AccessRightsChanged;
		public event IWorkspace.DatabaseEventHandler DatabaseSaved;
		public event IWorkspace.ProjectReloadedEventHandler ProjectReloaded;
		public bool IsInCommandLineMode => false;
		public bool IsLocked => false;
		public IBaseline Baseline => null;
		public IDataManager DatabaseManager => Man;
		public Hashtable UserProfileForTools { get; } = new Hashtable();
		public Hashtable UserProfileForRenderers => null;
		public Hashtable UserProfileForAttributes => null;
		public bool IsAccessGranted(string Action) => true;
		public bool IsAccessGranted(string Action, string ItemName) => true;
		public void RefreshAll() { }
		public DialogResult RunActionWizard(string Title, ArrayList Parameters) => new ActionWizard(Title, Parameters).ShowDialog();
		public void ShowItem(XmlNode Item) => Shown = Item;
		public DataPacket PerformSearch(XmlNode root, string XQuery)
		{
			ArrayList r = Man.PerformSearch(root, XQuery);
			return r != null && r.Count > 0 ? new DataPacket(Man, r) : null;
		}
		public string GetItemSource(XmlNode Item) => Man.GetItemSource(Item).Name;
		public string GetItemTypeDescription(XmlNode Item) => Man.GetItemSource(Item).GetNodeTypeDescription(Item);
		public void SetActionsState(XmlNode n) => throw new NotImplementedException();
		public void AppendActions(ToolStripItemCollection MenuItems, EventHandler Hdl) => throw new NotImplementedException();
		public void InitializeToolStrip(ToolStrip ts) => throw new NotImplementedException();
		public void SaveFormLayout(string id, Form frm, object userDefinedPrefs) => throw new NotImplementedException();
		public void SaveFormLayout(string id, Form frm) => throw new NotImplementedException();
		public object RestoreFormLayout(string id, Form frm) => throw new NotImplementedException();
		public void SetFormTitle() => throw new NotImplementedException();
		public void SetFormTitle(string Info) => throw new NotImplementedException();
		public string AbsoluteToRelativePath(string p) => throw new NotImplementedException();
		public string RelativeToAbsolutePath(string p) => throw new NotImplementedException();
		public void RunWorkspace(string WorkspacePath) => throw new NotImplementedException();
	}

	// a modal dialog shown as its caller shows it, answered by act
	static DialogResult Answer(Form f, Action<Form> act)
	{
		using (f)
		{
			WhenShown(f.GetType().Name, act);
			f.ShowDialog();
			return f.DialogResult;
		}
	}

	[Fact]
	public void ItemProperties_ANewItemAndAnExistingOne_AreWrittenOnOK_AndLeftAsTheyWereOnCancel()
	{
		Load();
		// as DBExplorer.AddItem: the new item is given its values, then added in the same operation
		XmlNode build = Node("3,PRJ");
		gm.StartUserOperation("Add new item Task");
		XmlNode task = Prj.InitItem(Prj.GetModelByName("TASK"), Prj.DB);
		Assert.Equal(DialogResult.OK, Answer(new ItemProperties(task, gm, FormModes.NEW), f =>
		{
			Assert.Equal("New Task", f.Text);
			Field(f, "pnlFields", 0).Text = "Deploy";
			Click(f, "btnOK");
		}));
		Assert.Equal("Deploy", task.Attributes["NAME"].Value);
		Assert.Equal("open", task.Attributes["STATE"].Value);
		Prj.AddItem(build, task);
		gm.EndUserOperation();
		gm.Undo();
		Assert.Null(task.ParentNode);

		// as DBExplorer.EditItem
		Assert.Equal(DialogResult.OK, Answer(new ItemProperties(build, gm, FormModes.EDIT), f =>
		{
			Assert.Equal("Build", Field(f, "pnlFields", 0).Text);
			Field(f, "pnlFields", 1).Text = "done";
			Click(f, "btnOK");
		}));
		Assert.Equal("done", build.Attributes["STATE"].Value);
		Assert.Equal(DialogResult.Cancel, Answer(new ItemProperties(build, gm, FormModes.EDIT), f =>
		{
			Field(f, "pnlFields", 0).Text = "Renamed";
			Click(f, "btnCancel");
		}));
		Assert.Equal("Build", build.Attributes["NAME"].Value);
	}

	[Fact]
	public void FolderProperties_RenamesAFolder_AndSeriesProperties_EditsASeries()
	{
		Load();
		XmlNode tasks = Node("2,PRJ");
		Assert.Equal(DialogResult.OK, Answer(new FolderProperties(tasks), f =>
		{
			Find<TextBox>(f, "fldName").Text = "Work";
			Click(f, "btnOK");
		}));
		Assert.Equal("Work", tasks.Attributes["NAME"].Value);

		// as DBExplorer.AddSeries: the series is added, then its properties are asked
		gm.StartUserOperation("Add new series Step");
		XmlNode step = Prj.AddSeries(Node("3,PRJ"), Prj.GetModelByName("STEP"));
		Answer(new SeriesProperties(step, gm, FormModes.NEW), f =>
		{
			Find<Panel>(f, "fieldPanel").Controls[0].Text = "Step 1";
			Click(f, "btnOK");
		});
		gm.EndUserOperation();
		Assert.Equal("Step 1", step.Attributes["NAME"].Value);
		// as DBExplorer.EditItem for a series, which leaves the operation to the dialog
		Assert.Equal(DialogResult.OK, Answer(new SeriesProperties(step, gm, FormModes.EDIT), f =>
		{
			Find<Panel>(f, "fieldPanel").Controls[0].Text = "Step 2";
			Click(f, "btnOK");
		}));
		Assert.Equal("Step 2", step.Attributes["NAME"].Value);
		gm.Undo();
		Assert.Equal("Step 1", step.Attributes["NAME"].Value);
		gm.Undo();
		Assert.Null(step.ParentNode);
	}

	// an action running a program whose ARG is asked through the wizard, started on Build
	ActionProcess Run(string seconds, string button)
	{
		var def = new XmlDocument();
		def.LoadXml("<TOOL NAME='WAIT' CLASS='/bin/sleep'><ACTION NAME='W' DESC='Wait' OPTIONS='CANCELABLE=YES'><ARG NAME='SECONDS' TYPE='STR' DEFAULT_VALUE='60'/></ACTION></TOOL>");
		var act = (DataToolBox.Action)new Tool(def.DocumentElement).Actions["W"];
		WhenShown("ActionWizard", w =>
		{
			Assert.Equal("Wait \"Build\"", w.Text);
			Field(w, "pnlFields", 0).Text = seconds;
			Click(w, button);
		});
		return gm.PerformAction(act, null, new DataPacket(gm, new ArrayList { Node("3,PRJ") }));
	}

	[Fact]
	public void ActionWizard_ReturnsOKWithTheValuesTyped_AndCancelWithNone()
	{
		Load();
		ActionProcess p = Run("0", "btnOK");
		Assert.Equal("0", p.WizardParameters[0].Value);
		Pump(() => p.Status == ExecutionStatus.Completed);
		// the field shows the value kept from the last run, and keeps it
		p = Run("1", "btnCancel");
		Assert.Equal("0", p.WizardParameters[0].Value);
		Assert.Equal(ExecutionStatus.Cancelled, p.Status);
	}

	[Fact]
	public void SearchForm_FindsTheItemsOfEverySource_OrUnderANode_AndShowsOne()
	{
		Load();
		// as the Search menu opens it
		var all = new SearchForm();
		all.Show();
		Find<TextBox>(all, "fldQuery").Text = "//*[@STATE='done']";
		Click(all, "btnSearch");
		ListView found = Find<ListView>(all, "lstResults");
		Assert.Equal(new[] { "Compile PRJ Task", "Draft DOC Document" }, found.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text).OrderBy(t => t));
		found.Items.Cast<ListViewItem>().First(i => i.Text == "Draft").Selected = true;
		typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(found, new object[] { EventArgs.Empty });
		Assert.Equal("9,DOC", app.Shown.Attributes["ID"].Value);
		all.Close();

		// as the explorer's search with one item selected, and its "where used" query
		var under = new SearchForm(Node("2,PRJ"));
		under.Show();
		Find<TextBox>(under, "fldQuery").Text = ".//TASK[@STATE='done']";
		Click(under, "btnSearch");
		Assert.Equal("Compile", Find<ListView>(under, "lstResults").Items.Cast<ListViewItem>().Single().Text);
		under.Close();
		var used = new SearchForm("//*[@NAME='Build']");
		used.Show();
		Assert.Equal("Build", Find<ListView>(used, "lstResults").Items.Cast<ListViewItem>().Single().Text);
		used.Close();
	}

	[Fact]
	public void ReportsPanel_BuildsAReportWithItsParameterToItsFile_AndPrintPreview_TheSelectionsItemReport()
	{
		Load();
		var panel = new ReportsPanel(gm);
		panel.Show();
		TreeView reports = Find<TreeView>(panel, "tvReports");
		Assert.Equal("Work", reports.Nodes[0].Text);
		Assert.Equal("Tasks", reports.Nodes[0].Nodes[0].Text);
		reports.SelectedNode = reports.Nodes[0].Nodes[0];
		Field(panel, "pnlFields", 0).Text = "done";
		string file = Path.Combine(dir, "tasks.html");
		Find<TextBox>(panel, "fldFile").Text = file;
		Click(panel, "btnBuild");
		panel.Close();
		var d = new XmlDocument();
		d.Load(file);
		Assert.Equal("done", d.DocumentElement.GetAttribute("STATE"));
		Assert.Equal("Compile,Draft", string.Join(",", d.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).OrderBy(n => n)));

		// as the explorer's print button
		string preview = Path.Combine(Path.GetTempPath(), "PrintPreview.html");
		File.Delete(preview);
		var print = new PrintPreview(gm, new ArrayList { Node("3,PRJ") });
		print.Show();
		print.Close();
		d.Load(preview);
		Assert.Equal("Build,Compile", string.Join(",", d.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText)));
	}

	[Fact]
	public void ProcessList_ShowsARunningProcess_AndStopsIt()
	{
		Load();
		ActionProcess p = Run("3", "btnOK");
		Pump(() => p.Status == ExecutionStatus.Running);
		// as the Actions list menu opens it
		var list = new ProcessList();
		list.Show();
		try
		{
			TableLayoutPanel rows = Find<TableLayoutPanel>(list, "pnlProcesses");
			Control detail = rows.Controls.Cast<Control>().Last(c => c.Controls.Count == 3 && c.Controls[0].Text == p.ProcessTitle);
			Control status = rows.GetControlFromPosition(2, rows.GetRow(detail));
			Assert.Equal("Running", status.Controls[0].Text);
			// the row's button opens the process's details, whose Stop button stops it
			((Button)status.Controls[1]).PerformClick();
			Assert.True(p.myForm.Visible);
			Pump(() => Find<Button>(p.myForm, "btnStop").Enabled);
			Click(p.myForm, "btnStop");
			Pump(() => status.Controls[0].Text == "Cancelled");
		}
		finally
		{
			list.Close();
		}
	}
}
