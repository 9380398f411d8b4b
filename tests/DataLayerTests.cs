using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;
using Parameters;
using LogManager;
using ToolInterfaces;
using Xunit;

// The data layer's jobs on a copy of the workspace tests/DataLayer, loaded through WorkspaceDef and
// GeneralManager in the order the program starts a workspace.
[Collection("WinForms")]
public class DataLayerTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "dl" + Guid.NewGuid().ToString("N"));
	WorkspaceDef ws;
	GeneralManager gm;

	public DataLayerTests()
	{
		Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../DataLayer"), dir);
		TestHelp.ShipSchemasAndQuietLog();
	}

	public void Dispose()
	{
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

	void Load(IWorkspace app = null)
	{
		ws = new WorkspaceDef(dir);
		gm = new GeneralManager(app, WorkspaceDef.SystemLogbook);
		gm.LoadDataModels(ws.ModelsPath);
		gm.LoadTools(ws.ToolsPath);
		gm.LoadRenderers(ws.RenderersPath);
		gm.LoadReports(ws.ReportsPath);
		gm.LoadProject(ws.ProjectDataPath);
		foreach (ProjectHandler p in ws.ProjectsDataPath)
			gm.LoadOneProject(p);
	}

	XmlNode Node(string id)
	{
		return gm.GetNodeById(id);
	}

	[Fact]
	public void LoadWorkspace_ReadsItsModelsToolsRenderersReportsAndEveryDataSourceFolder()
	{
		Load();
		Assert.True(ws.IsValid);
		Assert.Equal("DL1", ws.ID);
		Assert.Equal(new[] { "DOC", "PRJ" }, gm.DataManagers.Cast<DataManager>().Select(m => m.Name).OrderBy(n => n));
		Assert.Equal("ECHO", ((Tool)gm.Tools[0]).Name);
		Assert.Equal("List", ((RendererHandler)gm.Renderers["LIST"]).Label);
		Assert.Equal("Tasks", ((Report)gm.Reports[0]).Name);
		Assert.Equal(2, gm.Projects.Count);
		// the project's sources, the baseline B1 of Ext and the folder Ext2 itself
		Assert.Equal(new[] { "Draft", "Manual", "Spec" }, gm.PerformSearch(null, "//DOC").Cast<XmlNode>().Select(n => n.Attributes["NAME"].Value).OrderBy(n => n));
		Assert.Equal(4, gm.Databases.Count);
		DatabaseHandler spec = gm.GetDatabase(Node("2,DOC"));
		Assert.Equal("B1", spec.SourceHandler.Baseline.Name);
		Assert.Equal("Compile", Node("4,PRJ").Attributes["NAME"].Value);
		Assert.Equal(DataToolTypes.DTT_Item, ((DataManager)gm.GetModel("PRJ")).GetNodeType(Node("4,PRJ")));
		Assert.Equal("Task", ((DataManager)gm.GetModel("PRJ")).GetNodeTypeDescription(Node("4,PRJ")));
		// a node the model does not describe has no NAME definition
		Assert.Null(Prj.GetAttributeDef(Prj.DB.Data.CreateElement("NOTE"), "NAME"));
		// a data file not written yet gets its model's root and folders
		Prj.DB = new DataSource(Path.Combine(dir, "Project", "NEW.XML"));
		Prj.InitDatabase();
		Assert.Equal("Tasks", Prj.DB.Data.SelectSingleNode("/PRJDB/TASKS/@NAME").Value);
		// a model with no data file yet gets a new one titled as the model, quote and ampersand too
		string model = Path.Combine(dir, "Models", "Prj.xml");
		File.WriteAllText(model, File.ReadAllText(model).Replace("TITLE=\"Projects\"", "TITLE=\"Jo's &amp; Al's\""));
		File.Delete(Path.Combine(dir, "Project", "PRJDB.XML"));
		Load();
		Assert.Equal("Jo's & Al's", Prj.DB.Title);
		Assert.Equal("Tasks", Prj.DB.Data.SelectSingleNode("/PRJDB/TASKS/@NAME").Value);
	}

	DataManager Prj
	{
		get { return (DataManager)gm.GetModel("PRJ"); }
	}

	string Names(IEnumerable nodes)
	{
		return string.Join(",", nodes.Cast<XmlNode>().Select(n => n.Attributes["NAME"].Value));
	}

	[Fact]
	public void EditingJobs_CreateEditDelete_UndoRedo_AndSaveToTheDataFiles()
	{
		Load();
		XmlNode build = Node("3,PRJ");
		gm.StartUserOperation("Add new item");
		XmlNode task = Prj.InitItem(Prj.GetModelByName("TASK"), Prj.DB);
		task.Attributes["NAME"].Value = "Test";
		Prj.AddItem(build, task);
		gm.EndUserOperation();
		gm.StartUserOperation("Create folder");
		Prj.CreateFolder(build, null);
		gm.EndUserOperation();
		gm.StartUserOperation("Add new series");
		XmlNode step = Prj.AddSeries(build, Prj.GetModelByName("STEP"));
		gm.EndUserOperation();
		gm.StartUserOperation("Create a new link");
		XmlNode link = Prj.AddLink(build, Node("5,DOC"));
		gm.EndUserOperation();
		gm.StartUserOperation("Edit");
		XmlNode before = task.Clone();
		task.Attributes["STATE"].Value = "done";
		Prj.EditItem(task, before);
		gm.EndUserOperation();
		gm.StartUserOperation("Delete selection");
		Prj.DeleteItem(Node("4,PRJ"));
		gm.EndUserOperation();

		Assert.Equal("5,PRJ", task.Attributes["ID"].Value);
		Assert.Equal(DataToolTypes.DTT_Series, Prj.GetNodeType(step));
		Assert.Equal(DataToolTypes.DTT_Link, Prj.GetNodeType(link));
		Assert.Equal("Manual", gm.ResolveDataLink(link).Attributes["NAME"].Value);
		Assert.Equal("Test,New folder,,Link to Manual", Names(build.ChildNodes));

		// undo and redo after a save are saved again
		gm.SaveAll();
		gm.Undo();
		gm.Undo();
		Assert.Equal("open", task.Attributes["STATE"].Value);
		Assert.Equal("Compile", Node("4,PRJ").Attributes["NAME"].Value);
		gm.Undo();
		Assert.Null(link.ParentNode);
		gm.SaveAll();
		Assert.DoesNotContain("Link to Manual", File.ReadAllText(Path.Combine(dir, "Project/PRJDB.XML")));
		gm.Redo();
		gm.Redo();
		Assert.Equal("done", task.Attributes["STATE"].Value);
		Assert.Equal("Compile,Test,New folder,,Link to Manual", Names(build.ChildNodes));

		gm.SaveAll();
		Load();
		Assert.Equal("Compile,Test,New folder,,Link to Manual", Names(Node("3,PRJ").ChildNodes));
		Assert.Equal("done", Node("5,PRJ").Attributes["STATE"].Value);
	}

	[Fact]
	public void Undo_RevertsTheChangesOfItsOperationInReverseOrder_AndANewOperationDropsTheRedos()
	{
		Load();
		XmlNode build = Node("3,PRJ");
		gm.StartUserOperation("Edit twice");
		build.Attributes["STATE"].Value = "a";
		build.Attributes["STATE"].Value = "b";
		gm.EndUserOperation();
		gm.Undo();
		Assert.Equal("open", build.Attributes["STATE"].Value);
		gm.StartUserOperation("Edit");
		build.Attributes["NAME"].Value = "Renamed";
		gm.EndUserOperation();
		gm.Redo();
		Assert.Equal("open", build.Attributes["STATE"].Value);
		// a removed child that was not the last goes back to its place
		gm.StartUserOperation("Add new item");
		Prj.AddItem(build, Prj.InitItem(Prj.GetModelByName("TASK"), Prj.DB));
		gm.EndUserOperation();
		gm.StartUserOperation("Delete selection");
		Prj.DeleteItem(Node("4,PRJ"));
		gm.EndUserOperation();
		gm.Undo();
		Assert.Equal("4,PRJ,5,PRJ", string.Join(",", build.ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["ID"].Value)));
	}

	[Fact]
	public void CopyPasteMoveAndLink_GoThroughTheDataObjectAndImportItem()
	{
		Load();
		XmlNode build = Node("3,PRJ"), tasks = Node("2,PRJ");
		DataObject da = gm.QueryToolsForDataObject(new DataPacket(gm, new ArrayList { build, Node("5,DOC") }));
		DataPacket pkt = gm.QueryToolsForDataPacket(da);
		Assert.Equal("Build,Manual", Names(pkt.Items));
		gm.StartUserOperation("Paste items");
		XmlNode copy = gm.ImportItem(tasks, (XmlNode)pkt.Items[0], pkt.ProjectPath != gm.ProjectPath);
		XmlNode link = gm.ImportItem(copy, (XmlNode)pkt.Items[1], false);
		gm.EndUserOperation();
		Assert.Equal("Build,Build", Names(tasks.ChildNodes.Cast<XmlNode>().Take(2)));
		Assert.Equal("Compile,Link to Manual", Names(copy.ChildNodes));
		Assert.NotSame(Node("4,PRJ"), copy.FirstChild);
		Assert.Equal("5,DOC", link.Attributes["TARGETNODE"].Value);
		Assert.Equal(DragDropEffects.None, Prj.CanDropItem(Node("4,PRJ"), build));
		// a pasted item that holds a link gets a new link to the same target, numbered in turn
		var export = new XmlDocument();
		gm.ExportItem(export, null, copy);
		gm.StartUserOperation("Paste items");
		XmlNode copy2 = gm.ImportItem(tasks, export.DocumentElement, false);
		gm.EndUserOperation();
		Assert.Equal("Compile,Link to Manual", Names(copy2.ChildNodes));
		int id = int.Parse(copy2.Attributes["ID"].Value.Split(',')[0]);
		Assert.Equal((id + 2) + ",PRJ", copy2.LastChild.Attributes["ID"].Value);
		Assert.Equal("5,DOC", copy2.LastChild.Attributes["TARGETNODE"].Value);

		gm.SaveAll();
		Load();
		string copyId = copy.Attributes["ID"].Value;
		gm.StartUserOperation("Move items");
		Prj.MoveItem(Node(copyId), Node("4,PRJ"));
		gm.EndUserOperation();
		gm.SaveAll();
		Load();
		Assert.Equal("", Names(Node("3,PRJ").ChildNodes));
		Assert.Equal("Compile,Link to Manual,Compile", Names(Node(copyId).ChildNodes));
		// a copy of an item with children: each copied item gets an ID of its own
		XmlNode dup = Prj.CopyItem(Node("2,PRJ"), Node(copyId));
		Assert.NotEqual(Node(copyId).FirstChild.Attributes["ID"].Value, dup.FirstChild.Attributes["ID"].Value);

		// a child with no ID (here a comment) in a copied item's child is copied and pasted with it
		Node("3,PRJ").AppendChild(Node("3,PRJ").OwnerDocument.CreateComment("note"));
		export = new XmlDocument();
		gm.ExportItem(export, null, Node("2,PRJ"));
		Assert.Equal("note", export.SelectSingleNode("//TASK[@ID='3,PRJ']").FirstChild.Value);
		gm.StartUserOperation("Paste items");
		XmlNode copy3 = gm.ImportItem(Node("2,PRJ"), export.DocumentElement.FirstChild, false);
		gm.EndUserOperation();
		Assert.Equal("note", copy3.FirstChild.Value);
	}

	[Fact]
	public void LinkFromAnotherProject_CopiesItsTargetIntoThisProjectAndLinksToTheCopy()
	{
		Load();
		var export = new XmlDocument();
		gm.ExportItem(export, null, Node("5,DOC"));
		gm.StartUserOperation("Move items");
		XmlNode link = gm.ImportItem(Node("3,PRJ"), export.DocumentElement, true);
		gm.EndUserOperation();
		XmlNode target = gm.ResolveDataLink(link);
		Assert.Equal("Manual", target.Attributes["NAME"].Value);
		Assert.Equal("10,DOC", target.Attributes["ID"].Value);
		Assert.Same(((DataManager)gm.GetModel("DOC")).DB.Data, target.OwnerDocument);
	}

	[Fact]
	public void AForeignItemToCopy_FindsItsNestBelowTheRoot()
	{
		Load();
		var export = new XmlDocument();
		gm.ExportItem(export, null, Node("4,PRJ"));
		// the data root takes no task: the folder of tasks does
		Assert.Same(Node("2,PRJ"), Prj.FindANest(export.DocumentElement));
		// a linked document goes to a task, here after a comment and a folder in the folder of tasks
		Prj.CreateFolder(Node("2,PRJ"), null);
		Prj.MoveItem(Node("2,PRJ"), Node("3,PRJ"));
		Node("2,PRJ").PrependChild(Node("2,PRJ").OwnerDocument.CreateComment("note"));
		export = new XmlDocument();
		gm.ExportItem(export, null, Prj.AddLink(Node("4,PRJ"), Node("5,DOC")));
		Assert.Same(Node("3,PRJ"), Prj.FindANest(export.DocumentElement));
	}

	[Fact]
	public void ChangesInAnotherDataSourceFolder_AreSavedToItsFile()
	{
		Load();
		var doc = (DataManager)gm.GetModel("DOC");
		XmlNode manual = Node("5,DOC"), before = manual.Clone(), root = manual.ParentNode;
		manual.Attributes["NAME"].Value = "Guide";
		doc.EditItem(manual, before);
		XmlNode added = doc.InitItem(doc.GetModelByName("DOC"), gm.GetDatabase(manual).SourceHandler);
		doc.AddItem(root, added);
		doc.DeleteItem(Node("2,DOC"));
		gm.SaveAll();
		Load();
		Assert.Equal("Guide,", Names(Node("5,DOC").ParentNode.ChildNodes));
		Assert.Null(Node("2,DOC"));
		// a folder, a link, a pasted and a moved item there; the model's IDs go on after a reload
		doc = (DataManager)gm.GetModel("DOC");
		root = Node("5,DOC").ParentNode;
		doc.CreateFolder(root, null);
		doc.AddLink(root, Node("9,DOC"));
		Assert.True(gm.GetDatabase(root).SourceHandler.DataChanged);
		var export = new XmlDocument();
		gm.ExportItem(export, null, Node("9,DOC"));
		gm.ImportItem(root, export.DocumentElement, false);
		doc.MoveItem(root, Node("9,DOC"));
		gm.SaveAll();
		Load();
		Assert.Equal("Guide,,New folder,Link to Draft,Draft,Draft", Names(Node("9,DOC").ParentNode.ChildNodes));
		Assert.Equal("11,DOC", Node("9,DOC").ParentNode.ChildNodes[2].Attributes["ID"].Value);
		Assert.Empty(gm.PerformSearch(null, "/DOCDB[@TITLE='Documents']/DOC").Cast<XmlNode>());
		// and a copied one
		((DataManager)gm.GetModel("DOC")).CopyItem(Node("9,DOC").ParentNode, Node("9,DOC"));
		gm.SaveAll();
		Load();
		Assert.Equal("Guide,,New folder,Link to Draft,Draft,Draft,Draft", Names(Node("9,DOC").ParentNode.ChildNodes));
	}

	[Fact]
	public void EditItem_BringsTheEditedItemInLineWithItsModel()
	{
		Load();
		XmlNode build = Node("3,PRJ");
		build.Attributes.RemoveNamedItem("STATE");
		XmlNode before = build.Clone();
		gm.EditItem(build, before);
		Assert.Equal("open", build.Attributes["STATE"]?.Value);
	}

	[Fact]
	public void Search_FindsOverEverySourceOrUnderOneNode()
	{
		Load();
		Assert.Equal("Build,Compile", Names(gm.PerformSearch(null, "//TASK")));
		Assert.Equal("Compile", Names(gm.PerformSearch(Node("3,PRJ"), "./TASK")));
		DataPacket pkt = new DataPacket(gm, new ArrayList { Node("2,PRJ") });
		XmlNode build = pkt.GetNodeById("3,PRJ");
		Assert.Equal("Compile", Names(pkt.PerformSearch(build, "./TASK")));
		// a packet with no items finds nothing and holds no parent
		DataPacket empty = new DataPacket(gm, null);
		Assert.Null(empty.PerformSearch(null, "//TASK"));
		Assert.Null(empty.CreateItem(build, "TASK"));
		Assert.Null(empty.CreateLink(build, Node("5,DOC")));
	}

	// a packet, and its copy, read their items in another baseline's folder beside the project's
	[Fact]
	public void Packet_AndItsClone_SwitchToAnotherBaseline_OneWithNoBaselineCannot()
	{
		Load();
		Directory.CreateDirectory(Path.Combine(dir, "OLD"));
		File.WriteAllText(Path.Combine(dir, "OLD", "PRJDB.XML"), File.ReadAllText(Path.Combine(dir, "Project", "PRJDB.XML")).Replace("Build", "Make"));
		var items = new ArrayList { Node("3,PRJ") };
		var copy = (DataPacket)new DataPacket(gm, items, new Baseline("BASE")).Clone();
		Assert.Equal(gm.ProjectPath, copy.ProjectPath);
		Assert.True(copy.SwitchToBaseline("OLD"));
		Assert.Equal("Make", copy.GetNodeById("3,PRJ").Attributes["NAME"].Value);
		Assert.False(new DataPacket(gm, items).SwitchToBaseline("OLD"));
	}

	[Fact]
	public void Report_BuildsItsQueryWithItsParameters_ThroughItsStylesheet_IntoTheOutputFile()
	{
		Load();
		Report r = (Report)gm.Reports[0];
		((IParameter)r.Parameters[0]).Value = "done";
		string f = r.Build(gm, Path.Combine(dir, "out.txt"), false);
		Assert.Equal(Path.Combine(dir, "out.txt"), f);
		var d = new XmlDocument();
		d.Load(f);
		Assert.Equal("done", d.DocumentElement.GetAttribute("STATE"));
		Assert.Equal(new[] { "Compile", "Draft" }, d.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).OrderBy(n => n));
		// saved over its file and read again, it keeps its parameter and its query
		r.Save();
		Load();
		r = (Report)gm.Reports[0];
		Assert.Equal("STATE", ((IParameter)r.Parameters[0]).Name);
		Assert.Equal("//*[@STATE='%%STATE%%' and string-length(@NAME) > 0]", r.Query);

		// a stylesheet that does not compile is told, and the report, as the item's, is given as XML
		string bad = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><xsl:value-of select='@@'/></xsl:template></xsl:stylesheet>";
		File.WriteAllText(Path.Combine(dir, "Reports", "tasks.xslt"), bad);
		File.WriteAllText(Path.Combine(dir, "Reports", "task.xslt"), bad);
		TestHelp.WhenShown("MessageBoxForm", m => BaselineTests.Click(m, "OK"));
		d.Load(r.Build(gm, Path.Combine(dir, "out.xml"), false));
		Assert.Equal("REPORT", d.DocumentElement.Name);
		TestHelp.WhenShown("MessageBoxForm", m => BaselineTests.Click(m, "OK"));
		d.Load(Report.Build(gm, new ArrayList { Node("3,PRJ") }, Path.Combine(dir, "item"), false));
		Assert.Equal("TASK", d.DocumentElement.Name);
	}

	// built with no output file, as the Reports window leaves it empty
	[Fact]
	public void Report_WithNoOutputFile_IsWrittenInTheTemporaryFolder()
	{
		Load();
		string f = ((Report)gm.Reports[0]).Build(gm, false);
		Assert.StartsWith(Path.GetTempPath(), f);
		File.Delete(f);
	}

	[Fact]
	public void Baselines_RecordEvolutions_Close_CompareWithAReference_AndCancelAnEvolution()
	{
		Load();
		var parent = new Baseline("BASE");
		gm.SwitchToBaseline(parent);
		// Start a new baseline: BaselineProp names it, then it inherits from the current one
		var bl = new Baseline("");
		bl.Name = "B2";
		bl.InheritFromBaseline(parent);
		gm.SwitchToBaseline(bl);
		Assert.Equal(Path.Combine(dir, "Project", "B2"), gm.ProjectPath.Replace('\\', '/'));
		// one built on its parent, and one whose name holds a quote and an ampersand, start from its data
		new Baseline("B4", parent);
		Assert.True(File.Exists(Path.Combine(dir, "Project", "B4", "PRJDB.XML")));
		var rd = new Baseline("");
		rd.Name = "R&D's";
		rd.InheritFromBaseline(parent);
		Assert.True(File.Exists(Path.Combine(dir, "Project", "R&D's", "PRJDB.XML")));

		XmlNode build = Node("3,PRJ");
		XmlNode task = Prj.InitItem(Prj.GetModelByName("TASK"), Prj.DB);
		Prj.AddItem(build, task);
		XmlNode before = build.Clone();
		build.Attributes["STATE"].Value = "done";
		Prj.EditItem(build, before);
		before = task.Clone();
		task.Attributes["NAME"].Value = "New";
		Prj.EditItem(task, before);
		Prj.DeleteItem(Node("4,PRJ"));
		gm.SaveAll();
		bl.Save();
		var xbl = new XmlDocument();
		xbl.Load(Path.Combine(dir, "Project", "B2.xbl"));
		Assert.Equal("BASE", xbl.DocumentElement.GetAttribute("PARENT"));
		XmlNode buildEvol = xbl.SelectSingleNode("//*[@ID='3,PRJ']");
		Assert.Equal("CREATION,EDIT,DELETION", string.Join(",", buildEvol.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));
		Assert.Equal("STATE open done", string.Join(" ", buildEvol.SelectSingleNode("EDIT/ATTRIBUTE").Attributes.Cast<XmlAttribute>().Select(a => a.Value)));

		// the edit of Build is cancelled: its value comes back and the evolution goes
		Assert.True(bl.CancelEvolution(bl.GetItemEvolutions(build)[1].FirstChild));
		Assert.Equal("open", build.Attributes["STATE"].Value);
		Assert.True(gm.GetDatabase(build).SourceHandler.DataChanged);
		Assert.Equal("CREATION,DELETION", string.Join(",", bl.GetItemEvolutions(build).Cast<XmlNode>().Select(n => n.Name)));
		// a creation the user keeps when asked is not cancelled
		TestHelp.WhenShown("MessageBoxForm", f => BaselineTests.Click(f, "No"));
		Assert.False(bl.CancelEvolution(bl.GetItemEvolutions(build)[0]));
		Assert.NotNull(Node(task.Attributes["ID"].Value));

		TestHelp.WhenShown("BaselineProp", f =>
		{
			f.Controls.Find("txtName", true)[0].Text = "B3";
			((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
		});
		Baseline next = bl.Close();
		Assert.Equal(BaselineState.Closed, bl.State);
		xbl.Load(Path.Combine(dir, "Project", "B2.xbl"));
		Assert.Equal("CLOSED", xbl.DocumentElement.GetAttribute("STATE"));
		Assert.True(gm.GetDatabase(task).SourceHandler.IsReadOnly);
		Assert.Equal("B2", next.ParentBaseline.Name);
		Assert.True(File.Exists(Path.Combine(dir, "Project", "B3", "PRJDB.XML")));

		// seen from B3, the item edited in B2 is unchanged against B2 and changed against BASE
		gm.SwitchToBaseline(next);
		XmlNode newTask = Node(task.Attributes["ID"].Value);
		Assert.Equal(System.Drawing.Color.LightGreen, Prj.GetAttributesColor(newTask)["NAME"]);
		next.Reference = "BASE";
		Assert.Equal(System.Drawing.Color.LightYellow, Prj.GetAttributesColor(newTask)["NAME"]);

		// the deletion of a task deleted with the task that held it stays until that one is back
		Prj.DeleteItem(Node("3,PRJ"));
		next.CancelEvolution(next.GetItemEvolutions(build)[0]);
		Assert.Equal("DELETION", next.GetItemEvolutions(build)[0].Name);
	}

	[Fact]
	public void AToolOfAProgram_RunsItAndItsExitCodeGivesTheResult()
	{
		var app = new App();
		Load(app);
		app.Man = gm;
		var act = (DataToolBox.Action)((Tool)gm.Tools[0]).Actions["A1"];
		ActionProcess p = gm.PerformAction(act, null, new DataPacket(gm, new ArrayList { Node("3,PRJ") }));
		Assert.Equal(ExecutionStatus.Completed, p.Status);
		File.WriteAllText(Path.Combine(dir, "Tools", "echo.xtl"), File.ReadAllText(Path.Combine(dir, "Tools", "echo.xtl")).Replace("/bin/true", "/bin/false"));
		Load(app);
		app.Man = gm;
		p = gm.PerformAction((DataToolBox.Action)((Tool)gm.Tools[0]).Actions["A1"], null, new DataPacket(gm, new ArrayList { Node("3,PRJ") }));
		Assert.Equal(ExecutionStatus.Failed, p.Status);
	}

	[Fact]
	public void ADataFileChangedOnDisk_RaisesSourceChanged_AndReloadDataReadsItAgain()
	{
		Load();
		DataSource src = gm.GetDatabase(Node("3,PRJ")).SourceHandler;
		var changed = new System.Threading.ManualResetEvent(false);
		DataSource seen = null;
		gm.SourceChanged += (m, ds) => { seen = ds; changed.Set(); };
		// the program's own save is no outside change
		Node("3,PRJ").Attributes["STATE"].Value = "saved";
		src.DataChanged = true;
		gm.SaveAll();
		Assert.False(changed.WaitOne(2000));
		File.WriteAllText(src.FileName, File.ReadAllText(src.FileName).Replace("saved", "changed"));
		Assert.True(changed.WaitOne(5000));
		Assert.Same(src, seen);
		src.ReloadData();
		Assert.Equal("changed", Node("3,PRJ").Attributes["STATE"].Value);
		Assert.False(src.DataChanged);
	}

	// The workspace the program gives to actions: it grants every right but deleting.
	class App : IWorkspace
	{
		public GeneralManager Man;
		public event IWorkspace.BaselineEventHandler BaselineChanged, BaselineReferenceChanged;
		public event IWorkspace.AccessRightsEventHandler AccessRightsChanged;
		public event IWorkspace.DatabaseEventHandler DatabaseSaved;
		public event IWorkspace.ProjectReloadedEventHandler ProjectReloaded;
		public bool IsInCommandLineMode => true;
		public bool IsLocked => false;
		public IBaseline Baseline => null;
		public IDataManager DatabaseManager => Man;
		public Hashtable UserProfileForTools { get; } = new Hashtable();
		public Hashtable UserProfileForRenderers => null;
		public Hashtable UserProfileForAttributes => null;
		public bool IsAccessGranted(string Action) => true;
		public bool IsAccessGranted(string Action, string ItemName) => Action != "DELETE";
		public void RefreshAll() { }
		public void SetActionsState(XmlNode n) => throw new NotImplementedException();
		public void AppendActions(ToolStripItemCollection MenuItems, EventHandler Hdl) => throw new NotImplementedException();
		public DialogResult RunActionWizard(string Title, ArrayList Parameters) => throw new NotImplementedException();
		public void InitializeToolStrip(ToolStrip ts) => throw new NotImplementedException();
		public void SaveFormLayout(string id, Form frm, object userDefinedPrefs) => throw new NotImplementedException();
		public void SaveFormLayout(string id, Form frm) => throw new NotImplementedException();
		public object RestoreFormLayout(string id, Form frm) => throw new NotImplementedException();
		public void ShowItem(XmlNode Item) => throw new NotImplementedException();
		public DataPacket PerformSearch(XmlNode root, string XQuery) => throw new NotImplementedException();
		public string GetItemSource(XmlNode Item) => throw new NotImplementedException();
		public string GetItemTypeDescription(XmlNode Item) => throw new NotImplementedException();
		public void SetFormTitle() => throw new NotImplementedException();
		public void SetFormTitle(string Info) => throw new NotImplementedException();
		public string AbsoluteToRelativePath(string p) => throw new NotImplementedException();
		public string RelativeToAbsolutePath(string p) => throw new NotImplementedException();
		public void RunWorkspace(string WorkspacePath) => throw new NotImplementedException();
	}

	[Fact]
	public void ActionChanges_AreCommittedByTheTransactionManagerWithinTheRights_AndUndoneAsOneOperation()
	{
		var app = new App();
		Load(app);
		app.Man = gm;
		var def = new XmlDocument();
		def.LoadXml("<TOOL NAME='T' PATH='" + typeof(DataLayerTool.Tool).Assembly.Location + "'><ACTION NAME='CLOSE' DESC='Close' OPTIONS='BACKGROUND=NO'/></TOOL>");
		var act = (DataToolBox.Action)new Tool(def.DocumentElement).Actions["CLOSE"];
		// as Form1.Action_Click does: the selection is exported, each node in its own document
		// the task holds a text, which the tool changes too
		Node("3,PRJ").AppendChild(Node("3,PRJ").OwnerDocument.CreateTextNode("note"));
		var export = new XmlDocument();
		gm.ExportItem(export, null, Node("3,PRJ"));
		ActionProcess p = gm.PerformAction(act, null, new DataPacket(gm, new ArrayList { export.DocumentElement }));

		Assert.Equal(ExecutionStatus.Completed, p.Status);
		XmlNode build = Node("3,PRJ");
		Assert.Equal("done", build.Attributes["STATE"].Value);
		Assert.Null(build.Attributes["TYPE"]);
		Assert.NotNull(Node("4,PRJ"));
		Assert.Equal(new[] { "Edit attribute value", "Remove attribute" }, p.Transactions.Select(t => t.Type));
		gm.Undo();
		Assert.Equal("open", build.Attributes["STATE"].Value);
		Assert.NotNull(build.Attributes["TYPE"]);
	}
}

// What the test classes share: the program's setting for a workspace, and modal dialogs.
static class TestHelp
{
	// the schemas ship beside the program's exe (here the SDK's test host); messages are only logged
	public static void ShipSchemasAndQuietLog()
	{
		foreach (string x in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(x))))
				File.Copy(x, Path.Combine(Application.StartupPath, Path.GetFileName(x)));
		var quiet = new LogbookWriter();
		quiet.SetQuietMode(true);
		WorkspaceDef.SystemLogger = quiet;
	}

	// a modal dialog runs its own message loop: a timer on this thread acts on it once shown
	public static void WhenShown(string formType, Action<Form> act)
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
}

namespace DataLayerTool
{
	// A tool plug-in (its class must be named Tool): it closes the task it is given, deletes its first child and changes its text.
	public class Tool : ITool
	{
		public IProcessContext RunAfter => null;
		public string[] Init(IWorkspace wrk, ILogbookWriter log) => null;
		public void BuildDataPacket(DataPacket pkt, DataObject o) { }
		public void FillDataObject(DataObject obj, DataPacket Item) { }
		public Parameters.IParameter[] GetConfigSet() => null;
		public InitResult InitializeAction(IProcessContext Context) => InitResult.Continue;

		public ExecutionResult PerformAction(IProcessContext Context)
		{
			XmlNode task = (XmlNode)Context.DataContext.Items[0];
			task.Attributes["STATE"].Value = "done";
			task.Attributes.RemoveNamedItem("TYPE");
			task.RemoveChild(task.FirstChild);
			task.LastChild.Value = "closed";
			return ExecutionResult.Successfull;
		}
	}
}
