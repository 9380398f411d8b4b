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
		// the schemas ship beside the program's exe; here the exe is the SDK's test host
		foreach (string x in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(x))))
				File.Copy(x, Path.Combine(Application.StartupPath, Path.GetFileName(x)));
		var quiet = new LogbookWriter();
		quiet.SetQuietMode(true);
		WorkspaceDef.SystemLogger = quiet;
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

		gm.Undo();
		gm.Undo();
		Assert.Equal("open", task.Attributes["STATE"].Value);
		Assert.Equal("Compile", Node("4,PRJ").Attributes["NAME"].Value);
		gm.Undo();
		Assert.Null(link.ParentNode);
		gm.Redo();
		gm.Redo();
		Assert.Equal("done", task.Attributes["STATE"].Value);
		Assert.Equal("Test,New folder,,Compile,Link to Manual", Names(build.ChildNodes));

		gm.SaveAll();
		Load();
		Assert.Equal("Test,New folder,,Compile,Link to Manual", Names(Node("3,PRJ").ChildNodes));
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
		Assert.Equal("Build,Build", Names(tasks.ChildNodes));
		Assert.Equal("Compile,Link to Manual", Names(copy.ChildNodes));
		Assert.NotSame(Node("4,PRJ"), copy.FirstChild);
		Assert.Equal("5,DOC", link.Attributes["TARGETNODE"].Value);
		Assert.Equal(DragDropEffects.None, Prj.CanDropItem(Node("4,PRJ"), build));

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
	}
}
