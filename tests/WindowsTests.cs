using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using LogManager;
using Xunit;

// The dialogs and windows the front end opens, on the data layer's workspace: the main window's
// are opened by its menus, the explorer's as it opens them.
[Collection("WinForms")]
public class WindowsTests : MainWindowTest
{
	readonly GeneralManager gm;

	public WindowsTests() : base(Path.Combine(Bin, "../../../DataLayer"), "ws.xws")
	{
		Start();
		gm = Manager;
	}

	// the profile's logbooks would get the messages of the later tests
	public override void Dispose()
	{
		foreach (LogBook l in Get<UserProfile>("Profile").Logbooks)
			l.Deactivate();
		base.Dispose();
	}

	// the window a menu of the main window opens
	T Open<T>(string menu) where T : Form
	{
		Get<ToolStripMenuItem>(menu).PerformClick();
		return main.OwnedForms.OfType<T>().Single();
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

	// the logbook window as the Logs menu opens it, on the profile's logbooks; the loggers it
	// offers are the workspace's data sources and tools
	LogBookBrowser Browser(LogBook book)
	{
		Get<UserProfile>("Profile").Logbooks.Add(book);
		return Open<LogBookBrowser>("menLogFrm");
	}

	[Fact]
	public void LogBookBrowser_ShowsTheMessagesOfALogbook_AndCreatesANewOne()
	{
		string who = Prj.Label;
		LogBookBrowser b = Browser(new LogBook { Name = "errors", Levels = (int)ErrorLevel.Error, Logger = who, ActionName = "" });
		LogBook.Add(new LogMessage(ErrorLevel.Error, "disk full") { LoggedBy = who });
		ListView lst = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
		Pump(() => lst.VirtualListSize == 1);
		Assert.Equal("disk full", lst.Items[0].SubItems[1].Text);
		Assert.Equal("ERR", lst.Items[0].ImageKey);

		// a new logbook filled with the messages already logged (those of the earlier tests too)
		LogBook.Add(new LogMessage(ErrorLevel.Warning, "low memory") { LoggedBy = who });
		WhenShown(d =>
		{
			Find<TextBox>(d, "fldName").Text = "warnings";
			Find<CheckBox>(d, "chkFillWithMess").Checked = true;
			Click(d, "btnCreate");
		});
		Click(b, "btnNew");
		ListView warnings = (ListView)Find<TabControl>(b, "tabLogbooks").SelectedTab.Controls[0];
		Assert.Equal("low memory", warnings.Items[warnings.VirtualListSize - 1].SubItems[1].Text);
	}

	[Fact]
	public void LogBookBrowser_EditsALogbook_AndRefillsItsList()
	{
		string who = Prj.Label;
		LogBookBrowser b = Browser(new LogBook { Name = "all", Levels = 255, Logger = who, ActionName = "" });
		LogBook.Add(new LogMessage(ErrorLevel.Error, "e1") { LoggedBy = who });
		LogBook.Add(new LogMessage(ErrorLevel.Info, "i1") { LoggedBy = who });
		ListView lst = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
		Pump(() => lst.VirtualListSize == 2);

		WhenShown(d =>
		{
			Find<CheckBox>(d, "chkError").Checked = false;
			Find<CheckBox>(d, "chkFillWithMess").Checked = true;
			Click(d, "btnCreate");
		});
		Click(b, "btnEdit");
		Pump(() => lst.VirtualListSize == 1);
		Assert.Equal("i1", lst.Items[0].SubItems[1].Text);
		Assert.Single(Get<UserProfile>("Profile").Logbooks);

		// refilled with nothing and shown so, then given a message
		WhenShown(d =>
		{
			Find<CheckBox>(d, "chkInfo").Checked = false;
			Find<CheckBox>(d, "chkFillWithMess").Checked = true;
			Click(d, "btnCreate");
		});
		Click(b, "btnEdit");
		Pump(() => lst.VirtualListSize == 0);
		Application.DoEvents();
		LogBook.Add(new LogMessage(ErrorLevel.Warning, "w1") { LoggedBy = who });
		Pump(() => lst.VirtualListSize == 1);
		Assert.Equal("w1", lst.Items[0].SubItems[1].Text);
	}

	// a modal dialog shown as the explorer shows it, over the main window, answered by act
	DialogResult Answer(Form f, Action<Form> act)
	{
		using (f)
		{
			WhenShown(act);
			f.ShowDialog(main);
			return f.DialogResult;
		}
	}

	[Fact]
	public void ItemProperties_ANewItemAndAnExistingOne_AreWrittenOnOK_AndLeftAsTheyWereOnCancel()
	{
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

	// an action running a program whose ARG is asked through the main window's wizard, started on Build
	ActionProcess Run(string seconds, string button)
	{
		var def = new XmlDocument();
		def.LoadXml("<TOOL NAME='WAIT' CLASS='/bin/sleep'><ACTION NAME='W' DESC='Wait' OPTIONS='CANCELABLE=YES'><ARG NAME='SECONDS' TYPE='STR' DEFAULT_VALUE='60'/></ACTION></TOOL>");
		var act = (DataToolBox.Action)new Tool(def.DocumentElement).Actions["W"];
		WhenShown(w =>
		{
			Assert.Equal("Wait \"Build\"", w.Text);
			Field(w, "pnlFields", 0).Text = seconds;
			Click(w, button);
		});
		return gm.PerformAction(act, null, new ToolInterfaces.DataPacket(gm, new ArrayList { Node("3,PRJ") }));
	}

	[Fact]
	public void ActionWizard_ReturnsOKWithTheValuesTyped_AndCancelWithNone()
	{
		ActionProcess p = Run("0", "btnOK");
		Assert.Equal("0", p.WizardParameters[0].Value);
		Pump(() => p.Status == ExecutionStatus.Completed);
		// the field shows the value kept from the last run, and keeps it
		p = Run("1", "btnCancel");
		Assert.Equal("0", p.WizardParameters[0].Value);
		Assert.Equal(ExecutionStatus.Cancelled, p.Status);
	}

	// the results of a search from the Search menu
	ListView Search(string xpath)
	{
		SearchForm all = Open<SearchForm>("menSearchFrm");
		Find<TextBox>(all, "fldQuery").Text = xpath;
		Click(all, "btnSearch");
		return Find<ListView>(all, "lstResults");
	}

	[Fact]
	public void SearchForm_FindsTheItemsOfEverySource()
	{
		ListView found = Search("//*[@STATE='done']");
		Assert.Equal(new[] { "Compile PRJ Task", "Draft DOC Document" }, found.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text).OrderBy(t => t));
	}

	[Fact]
	public void SearchForm_SaysAQueryIsNotValid_AndStaysOpen()
	{
		string said = null;
		TestHelp.WhenShown("MessageBoxForm", f => { said = f.Text; f.Close(); });
		Search("quiet town");
		Assert.Equal("Invalid query", said);
		Assert.True(main.OwnedForms.OfType<SearchForm>().Single().Visible);
	}

	[Fact]
	public void SearchForm_ShowsTheItemDoubleClickedInAnExplorer()
	{
		ListView found = Search("//*[@STATE='done']");
		found.Items.Cast<ListViewItem>().First(i => i.Text == "Draft").Selected = true;
		typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(found, new object[] { EventArgs.Empty });
		// the explorer opens on the item's parent, the item selected
		Assert.Equal("1,DOC", main.MdiChildren.OfType<DBExplorer>().Single().RootItem.Attributes["ID"].Value);
		Assert.Equal("9,DOC", Get<ArrayList>("UserSelection").Cast<XmlNode>().Single().Attributes["ID"].Value);
	}

	[Fact]
	public void ReportsPanel_BuildsAReportWithItsParameterToItsFile_AndPrintPreview_TheSelectionsItemReport()
	{
		ReportsPanel panel = Open<ReportsPanel>("reportsToolStripMenuItem");
		TreeView reports = Find<TreeView>(panel, "tvReports");
		Assert.Equal("Work", reports.Nodes[0].Text);
		Assert.Equal("Tasks", reports.Nodes[0].Nodes[0].Text);
		reports.SelectedNode = reports.Nodes[0].Nodes[0];
		Field(panel, "pnlFields", 0).Text = "done";
		string file = Path.Combine(dir, "tasks.html");
		Find<TextBox>(panel, "fldFile").Text = file;
		Click(panel, "btnBuild");
		var d = new XmlDocument();
		d.Load(file);
		Assert.Equal("done", d.DocumentElement.GetAttribute("STATE"));
		Assert.Equal("Compile,Draft", string.Join(",", d.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).OrderBy(n => n)));

		// as the explorer's print button
		string preview = Path.Combine(Path.GetTempPath(), "PrintPreview.html");
		File.Delete(preview);
		new PrintPreview(gm, new ArrayList { Node("3,PRJ") }).Show(main);
		d.Load(preview);
		Assert.Equal("Build,Compile", string.Join(",", d.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText)));
	}

	[Fact]
	public void ProcessList_ShowsARunningProcess_AndStopsIt()
	{
		ActionProcess p = Run("3", "btnOK");
		Pump(() => p.Status == ExecutionStatus.Running);
		ProcessList list = Open<ProcessList>("menActionsList");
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
}
