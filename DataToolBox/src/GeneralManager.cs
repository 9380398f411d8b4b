/*
 * Loads and connects the pieces of a data workspace: schema-checked tool, renderer and report
 * definitions, data models (each wrapped by a DataManager), and the project data files each model
 * owns. Nodes carry IDs of the form "key,ManagerName", and GetItemSource and GetDataManagerByName
 * use the part after the comma to route link, item, search and render requests to the owning
 * manager. Changes to watched XML documents are gathered into the operation opened by
 * StartUserOperation; EndUserOperation moves it onto an undo stack, and Undo and Redo move it
 * between two stacks. Models must be loaded before projects and tools, because those look managers
 * up by name.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Data;
using ToolInterfaces;
using LogManager;
using System.Collections;

namespace DataToolBox
{

	/// <summary>
	/// Central manager that owns the loaded models, tools, renderers, reports, projects and the
	/// undo/redo history, and implements IDataManager on top of them.
	/// </summary>
	public class GeneralManager : IDataManager
	{	

		/// <summary>
		/// Listeners get the operation now on top of the undo stack and the one now on top of the
		/// redo stack; either is null when that stack is empty.
		/// </summary>
		public delegate void OperationEventHandler (GeneralManager manager, UserOperation NextUndo, UserOperation NextRedo);
		public event OperationEventHandler OperationRecorded;
		public event OperationEventHandler OperationUndone;
		public event OperationEventHandler OperationRedone;
		/// <summary>
		/// Raised when a watched data file is changed or renamed by something other than this
		/// program.
		/// </summary>
		public delegate void SourceChangedEventHandler (GeneralManager manager, DataSource Source);
		public event SourceChangedEventHandler SourceChanged;

		private AppDomain AppDom;
		/// <summary>
		/// Set by LoadProject or the ProjectPath setter; SwitchToBaseline copies files from this
		/// folder and LoadProject places new data files in it.
		/// </summary>
		private string myProjectPath;
		/// <summary>
		/// Kept so the same delegate instance is the one added to the shared DataManager.OnInit
		/// event.
		/// </summary>
		private DataManager.InitEventHandler DBInitEventHandler;
		/// <summary>
		/// Holds the TOOLS, REPORTS and RENDERERS schemas that every definition file is validated
		/// against.
		/// </summary>
		private System.Xml.Schema.XmlSchemaSet Schemas;
		System.Xml.Schema.ValidationEventHandler myXMLValidationHandler;
		/// <summary>
		/// Shared by the three LoadOne methods and XsdValidationEventHandler: each load sets it to
		/// true, then validation clears it on any error or warning, so it only describes the file
		/// being loaded at that moment.
		/// </summary>
		bool XmlIsValid = false;
		private System.Collections.Stack UndoStack;
		private System.Collections.Stack RedoStack;
		/// <summary>
		/// Non-null only between StartUserOperation and EndUserOperation or CancelUserOperation;
		/// XmlNodeEventHandler records document changes into it.
		/// </summary>
		private UserOperation CurrentOperation;
		/// <summary>
		/// Name lookups walk this list in order, so the order in which models are loaded decides
		/// which manager wins a name.
		/// </summary>
		public System.Collections.ArrayList DataManagers;
		public System.Collections.ArrayList Tools;
		/// <summary>
		/// Keyed by renderer name, as given in each definition's Name.
		/// </summary>
		public System.Collections.Hashtable Renderers { get; private set; }
		public System.Collections.ArrayList Reports;
		public LogBook SystemLogBook;
		public IWorkspace Container;
		/// <summary>
		/// Filled by LoadOneProject, one entry per project loaded next to the main one.
		/// </summary>
		public System.Collections.ArrayList Projects = new System.Collections.ArrayList();
		private Baseline myBaseline;
		/// <summary>
		/// Maps each watched DataSource to its FileSystemWatcher so UnwatchSource can dispose it.
		/// </summary>
		private System.Collections.Hashtable Watchers = new System.Collections.Hashtable();

		/// <summary>
		/// Null until SwitchToBaseline has been called.
		/// </summary>
		public IBaseline Baseline {
		  get {
		    return this.myBaseline;
		  }
		}
		/// <summary>
		/// Builds a new list on each read, one handler per manager and source pair: two managers
		/// with one and three sources give four handlers.
		/// </summary>
		public System.Collections.ArrayList Databases {
		  get {
		    System.Collections.ArrayList result = new System.Collections.ArrayList();
		    foreach (DataManager dm in this.DataManagers) {
		      foreach (DataSource ds in dm.Databases) {
		        result.Add(new DatabaseHandler(dm, ds));
		      }
		    }
		    return result;
		  }
		}
		
		public virtual string ProjectPath {
		  get {
		    return this.myProjectPath;
		  }
		  set {
		     this.myProjectPath = value;
		  }
		}
		/// <summary>
		/// Copies DataManagers into an array in list order; each manager is cast to IDataModel, so
		/// every entry must implement it.
		/// </summary>
		public virtual IDataModel[] Models {
		  get {
		    System.Collections.IEnumerator myEnum = null;
		    int i = 0;
		    IDataModel[] result = new IDataModel[this.DataManagers.Count];
		    myEnum = this.DataManagers.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        result[i] = ((IDataModel)(myEnum.Current));
		        i = (i + 1);
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		    return result;
		  }
		}
		/// <summary>
		/// Builds the schema set and subscribes to the DataManager.OnInit event, which is reached
		/// through the type, so its messages reach the log from then on.
		/// </summary>
		public GeneralManager (IWorkspace wrk, LogBook lgb)
		{
		  this.DataManagers = new System.Collections.ArrayList();
		  this.Tools = new System.Collections.ArrayList();
		  this.Renderers = new Hashtable();
		  this.Reports = new System.Collections.ArrayList();
		  this.Container = wrk;
		  this.SystemLogBook = lgb;
		  this.UndoStack = new System.Collections.Stack();
		  this.RedoStack = new System.Collections.Stack();
		  this.myXMLValidationHandler = new System.Xml.Schema.ValidationEventHandler(this.XsdValidationEventHandler);
		  this.Schemas = new System.Xml.Schema.XmlSchemaSet();
		  // All three schemas are added inside one try, so a missing file stops the adds that come
		  // after it; only its name is logged, and loading goes on with the schemas already added.
		  try {
		    this.Schemas.Add("http://schemas.example/tools", (Application.StartupPath + "\\TOOLS.xsd"));
		    this.Schemas.Add("http://schemas.example/reports", (Application.StartupPath + "\\REPORTS.xsd"));
		    this.Schemas.Add("http://schemas.example/renderers", (Application.StartupPath + "\\RENDERERS.xsd"));
		  }
		  catch (System.IO.FileNotFoundException fnfe) {
		    LogBook.Add(ErrorLevel.Error, ("The following schema (XSD) is missing in the application directory :\n" + fnfe.FileName), null, "Some elements may not be loaded properly. Be sure the schema files are present in the application folder and MADCAT has sufficient privileges to load them.\nIf you can\'t recover them, re-install MADCAT this will not change your project data.");
		  }
		  // The set is compiled whether or not every schema was found, so later validation uses
		  // whatever was added.
		  this.Schemas.Compile();
		  this.DBInitEventHandler = new DataManager.InitEventHandler(this.DataManager_InitEvent);
		  DataManager.OnInit += this.DBInitEventHandler;
		}


		/// <summary>
		/// Parses one .xtl file and adds its Tool only when the file passes schema validation and
		/// the tool's required data managers are loaded.
		/// </summary>
		private void LoadOneTool (string ToolDefFile)
		{
		  XmlDocument xParse = new XmlDocument();
		  // Reset before validation because the handler only ever clears the flag.
		  this.XmlIsValid = true;
		  xParse.Load(ToolDefFile);
		  xParse.Schemas = this.Schemas;
		  try {
		    // Validation reports through myXMLValidationHandler; an InvalidOperationException from
		    // it counts as invalid too.
		    xParse.Validate(this.myXMLValidationHandler);
		  }
		  catch (System.InvalidOperationException) {
		    this.XmlIsValid = false;
		  }
		  if (this.XmlIsValid) {
		    Tool tNew = new Tool(xParse.DocumentElement);
		    tNew.DefinitionFile = ToolDefFile;
		    // A valid tool is still dropped when CheckToolCompatibility fails, so load the data
		    // models first.
		    if (this.CheckToolCompatibility(tNew)) {
		      this.Tools.Add(tNew);
		    }
		    tNew = null;
		  }
		  if ((xParse is System.IDisposable)) {
		    ((System.IDisposable)(xParse)).Dispose();
		  }
		}
		/// <summary>
		/// Creates a tool instance, calls its Init with the workspace and a log writer, and checks
		/// that every manager name Init returns is loaded. Example: needs {"A","B"} with only "A"
		/// loaded returns false at "B". A null tool, or a null needs array, passes.
		/// </summary>
		private bool CheckToolCompatibility (Tool t)
		{
		  if ((t != null)) {
		    ITool ti = t.CreateInstance();
		    // A tool whose instance cannot be created is rejected.
		    if ((ti == null)) {
		      return false;
		    }
		    // The writer labels Init's log entries with the "INIT TOOL" action and the tool's
		    // name, and is disposed straight after Init.
		    LogbookWriter lw = new LogbookWriter();
		    lw.ActionName = "INIT TOOL";
		    lw.Author = t.Name;
		    string[] needs = ti.Init(this.Container, lw);
		    if ((lw is System.IDisposable)) {
		      ((System.IDisposable)(lw)).Dispose();
		    }
		    string dm = null;
		    DataManager result = null;
		    if ((needs != null)) {
		      int i = 0;
		      for (
		      ; (i < needs.Length);
		      i = (i + 1)) {
		        dm = needs[i];
		        result = this.GetDataManagerByName(dm);
		        if ((result == null)) {
		          return false;
		        }
		      }
		    }
		  }
		  return true;
		}

		/// <summary>
		/// Loads one .xrd file into Renderers under its name; a renderer without a name is skipped,
		/// and a second file with a name already used makes Hashtable.Add throw.
		/// </summary>
		private void LoadOneRenderer (string DefFile)
		{
		  XmlDocument xParse = new XmlDocument();
		  this.XmlIsValid = true;
		  xParse.Load(DefFile);
		  xParse.Schemas = this.Schemas;
		  try {
		    xParse.Validate(this.myXMLValidationHandler);
		  }
		  catch (System.InvalidOperationException) {
		    this.XmlIsValid = false;
		  }
		  // A valid file that still has no root element is skipped.
		  if (this.XmlIsValid & (xParse.DocumentElement != null)) {
		    RendererHandler newRenderer = new RendererHandler(xParse.DocumentElement);
		    newRenderer.DefinitionFile = DefFile;
		    if ((newRenderer.Name != null)) {
		      this.Renderers.Add(newRenderer.Name, newRenderer);
		    }
		    newRenderer = null;
		  }
		  if ((xParse is System.IDisposable)) {
		    ((System.IDisposable)(xParse)).Dispose();
		  }
		}
		/// <summary>
		/// Loads one .xpt file; unlike renderers, reports go into a list, so duplicate names are
		/// all kept, and a report without a name is skipped.
		/// </summary>
		private void LoadOneReport (string ReportDefFile)
		{
		  XmlDocument xParse = new XmlDocument();
		  this.XmlIsValid = true;
		  xParse.Load(ReportDefFile);
		  xParse.Schemas = this.Schemas;
		  try {
		    xParse.Validate(this.myXMLValidationHandler);
		  }
		  catch (System.InvalidOperationException) {
		    this.XmlIsValid = false;
		  }
		  if (this.XmlIsValid & (xParse.DocumentElement != null)) {
		    Report newReport = new Report(xParse.DocumentElement);
		    if ((newReport.Name != null)) {
		      this.Reports.Add(newReport);
		    }
		    newReport = null;
		  }
		  if ((xParse is System.IDisposable)) {
		    ((System.IDisposable)(xParse)).Dispose();
		  }
		}
		/// <summary>
		/// Passes DataManager init messages to the log, mapping Warning and Error to the same
		/// levels and every other type to Info. Nothing is logged while this manager has no
		/// logbook.
		/// </summary>
		private void DataManager_InitEvent (DataManager dm, DataManagerEventArgs e)
		{
		  if ((this.SystemLogBook != null)) {
		    switch (e.Type) {
		      case DataManagerEventTypes.Warning:
		        LogBook.Add(ErrorLevel.Warning, e.Message);
		        break;
		      case DataManagerEventTypes.Error:
		        LogBook.Add(ErrorLevel.Error, e.Message);
		        break;
		      default:
		        LogBook.Add(ErrorLevel.Info, e.Message);
		        break;
		    }
		  }
		}
		/// <summary>
		/// Any validation event, warning included, marks the file invalid. Errors and warnings are
		/// logged at matching levels; other severities are only counted as failures.
		/// </summary>
		private void XsdValidationEventHandler (object sender, System.Xml.Schema.ValidationEventArgs e)
		{
		  this.XmlIsValid = false;
		  switch (e.Severity) {
		    case System.Xml.Schema.XmlSeverityType.Error:
		      LogBook.Add(ErrorLevel.Error, e.Message);
		      break;
		    case System.Xml.Schema.XmlSeverityType.Warning:
		      LogBook.Add(ErrorLevel.Warning, e.Message);
		      break;
		    default:
		      break;
		  }
		}
		/// <summary>
		/// Follows a link node's TARGETNODE attribute to the node with that ID. Returns null for
		/// nodes without attributes, without TARGETNODE, or whose target cannot be found.
		/// </summary>
		public virtual XmlNode ResolveDataLink (XmlNode Link)
		{
		  XmlNode result = null;
		  if ((Link.Attributes == null)) {
		    return result;
		  }
		  if ((Link.Attributes["TARGETNODE"] == null)) {
		    return result;
		  }
		  string ItemId = Link.Attributes["TARGETNODE"].Value;
		  if ((ItemId != null)) {
		    result = this.GetNodeById(ItemId);
		  }
		  return result;
		}
		/// <summary>
		/// Expects exactly one comma: "12,Tasks" splits into {"12","Tasks"}, so the "Tasks"
		/// manager's sources are searched in order and the first match is returned. "a,b,c" gives
		/// three parts and returns null. The full ID, not just the key, is passed on to each
		/// source.
		/// </summary>
		public virtual XmlNode GetNodeById (string NodeID)
		{
		  if ((NodeID == null)) {
		    return null;
		  }
		  char[] separators = {
		    ',',
		  };
		  string[] parts = NodeID.Split(separators);
		  if ((parts.Length == 2)) {
		    DataManager dm = this.GetDataManagerByName(parts[1]);
		    if ((dm != null)) {
		      foreach (DataSource ds in dm.Databases) {
		        XmlNode n = ds.GetNodeById(NodeID);
		        if ((n != null)) {
		          return n;
		        }
		      }
		    }
		  }
		  return null;
		}
		/// <summary>
		/// Runs an XPath query. With a root, the query runs from that node only. Without one, it
		/// runs on the root element of every source of every manager and the results are joined in
		/// manager order.
		/// </summary>
		public virtual System.Collections.ArrayList PerformSearch (System.Xml.XmlNode root, string XQuery)
		{
		  System.Collections.ArrayList result = null;
		  System.Xml.XmlNodeList XNL = null;
		  System.Collections.IEnumerator myEnum = null;
		  XmlNode Node = null;
		  System.Collections.IEnumerator myEnum2 = null;
		  DataManager fem = null;
		  if ((root != null)) {
		    fem = this.GetItemSource(root);
		    XNL = root.SelectNodes(XQuery);
		    if ((XNL != null)) {
		      result = new System.Collections.ArrayList();
		      myEnum = XNL.GetEnumerator();
		      try {
		        while (myEnum.MoveNext()) {
		          Node = ((XmlNode)(myEnum.Current));
		          result.Add(Node);
		        }
		      }
		      finally {
		        if ((myEnum is System.IDisposable)) {
		          ((System.IDisposable)(myEnum)).Dispose();
		        }
		      }
		    }
		  }
		  else {
		    // In this branch result is created only when a query returns a list, so it stays null
		    // when no manager has any source.
		    myEnum2 = this.DataManagers.GetEnumerator();
		    try {
		      while (myEnum2.MoveNext()) {
		        fem = ((DataManager)(myEnum2.Current));
		        foreach (DataSource ds in fem.Databases) {
		        XNL = ds.Data.DocumentElement.SelectNodes(XQuery);
		        if ((XNL != null)) {
		          if ((result == null)) {
		            result = new System.Collections.ArrayList();
		          }
		          myEnum = XNL.GetEnumerator();
		          try {
		            while (myEnum.MoveNext()) {
		              Node = ((XmlNode)(myEnum.Current));
		              result.Add(Node);
		            }
		          }
		          finally {
		            if ((myEnum is System.IDisposable)) {
		              ((System.IDisposable)(myEnum)).Dispose();
		            }
		          }
		        }
		        }
		      }
		    }
		    finally {
		      if ((myEnum2 is System.IDisposable)) {
		        ((System.IDisposable)(myEnum2)).Dispose();
		      }
		    }
		  }
		  return result;
		}
		/// <summary>
		/// Same lookup as GetDataManagerByName, returned as IDataModel.
		/// </summary>
		public virtual IDataModel GetModel (string SourceName)
		{
		  return this.GetDataManagerByName(SourceName);
		}
		/// <summary>
		/// Picks the model from the manager name carried in the item's ID.
		/// </summary>
		public virtual IDataModel GetModel (System.Xml.XmlNode Item)
		{
		  return this.GetItemSource(Item);
		}
		/// <summary>
		/// The link is added by the manager that owns Parent, found from Parent's ID.
		/// </summary>
		public virtual System.Xml.XmlNode CreateLink (System.Xml.XmlNode Parent, System.Xml.XmlNode Target)
		{
		  DataManager ems = this.GetItemSource(Parent);
		  return ems.AddLink(Parent, Target);
		}
		/// <summary>
		/// Creates the element in Parent's document, lets the owning manager sync it with its
		/// model, then adds it under Parent.
		/// </summary>
		public virtual System.Xml.XmlNode CreateItem (System.Xml.XmlNode Parent, string NodeName)
		{
		  System.Xml.XmlNode newNode = null;
		  DataManager m = null;
		  m = this.GetItemSource(Parent);
		  newNode = Parent.OwnerDocument.CreateElement(NodeName);
		  if ((newNode != null)) {
		    m.SyncItemWithModel(newNode);
		    m.AddItem(Parent, newNode);
		    return newNode;
		  }
		  return null;
		}
		/// <summary>
		/// Sync runs on the new version before the edit, using the manager of the old item; nothing
		/// happens when the old item's ID names no loaded manager.
		/// </summary>
		public virtual void EditItem (System.Xml.XmlNode NewItem, System.Xml.XmlNode OldItem)
		{
		  DataManager m = this.GetItemSource(OldItem);
		  if ((m != null)) {
		    m.SyncItemWithModel(NewItem);
		    m.EditItem(NewItem, OldItem);
		  }
		}
		/// <summary>
		/// Loads every .xtl file in the folder, in the order Directory.GetFiles returns; a null
		/// path or missing folder loads nothing.
		/// </summary>
		public void LoadTools(string ToolsPath)
		{
		  if (!(ToolsPath is null)) {
		    if (Directory.Exists(ToolsPath)) {
		      string[] files = Directory.GetFiles(ToolsPath, ("*." + "xtl"));
		      int i = 0;
		      for (
		      ; (i < files.Length);
		      i = (i + 1)) {
		        string f = files[i];
		        this.LoadOneTool(f);
		      }
		    }
		  }
		}
		/// <summary>
		/// Creates one DataManager per .xml file, keeps the valid ones and gives each this manager
		/// as Container.
		/// </summary>
		public void LoadDataModels(string DataModelsPath)
		{
		  if (!(DataModelsPath is null)) {
		    string[] paths = Directory.GetFiles(DataModelsPath, "*.xml");
		    int i = 0;
		    for (
		    ; (i < paths.Length);
		    i = (i + 1)) {
		      string p = paths[i];
		      DataManager m = new DataManager(p);
		      if (m.IsValid) {
		        this.DataManagers.Add(m);
		        m.Container = this;
		      }
		    }
		    // Link icons are built in a second pass, once every valid model is in DataManagers.
		    System.Collections.IEnumerator myEnum = null;
		    myEnum = this.DataManagers.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        DataManager m = ((DataManager)(myEnum.Current));
		        m.BuildLinkIcons();
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		  }
		}
		/// <summary>
		/// Replaces the current project with the files in ProjectPath: each file becomes a
		/// DataSource attached to the manager named by its model, managers with no file get a new
		/// empty source, and undo history is reset.
		/// </summary>
		public void LoadProject(string ProjectPath)
		{
		  if (!(ProjectPath is null)) {
		    // The path is stored before the folder is listed, so it stays changed even when
		    // listing fails below.
		    this.myProjectPath = string.Copy(ProjectPath);
		    string[] fList = null;
		    try {
		      fList = Directory.GetFiles(ProjectPath);
		    }
		    catch (System.IO.IOException e) {
		      string s = string.Format("Project can\'t be loaded. An error occured ({0}). Check your workspace definition file.", e.Message);
		      MessageBox.Show(s, "Project init error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		      return;
		    }
		    // Unloading happens only after the listing succeeded.
		    this.UnloadProject();
		    int i = 0;
		    for (
		    ; (i < fList.Length);
		    i = (i + 1)) {
		      string f = fList[i];
		      // Every file in the folder is opened as a source, but only those whose model name
		      // matches a loaded manager are kept. When several files share a model, all are added
		      // to Databases and the last one becomes DB.
		      DataSource db = new DataSource(f);
		      DataManager fem = this.GetDataManagerByName(db.ModelName);
		      if ((fem != null)) {
		        fem.DB = db;
		        fem.Databases.Add(db);
		        // Only sources read from disk are watched; the new ones made in the next pass are
		        // not.
		        this.WatchSource(db);
		        fem.InitDatabase();
		      }
		    }
		    System.Collections.IEnumerator myEnum2 = null;
		    myEnum2 = this.DataManagers.GetEnumerator();
		    try {
		      while (myEnum2.MoveNext()) {
		        DataManager fem = ((DataManager)(myEnum2.Current));
		        if ((fem.DB == null)) {
		          fem.DB = new DataSource();
		          // The file name is the manager name plus "DB.XML": manager "Risk" gets
		          // ProjectPath\RiskDB.XML.
		          fem.DB.InitNewDataSource((ProjectPath + ("\\" + (fem.Name + ("DB" + ".XML")))), fem.Name, fem.Title);
		          fem.Databases.Add(fem.DB);
		          fem.InitDatabase();
		        }
		      }
		    }
		    finally {
		      if ((myEnum2 is System.IDisposable)) {
		        ((System.IDisposable)(myEnum2)).Dispose();
		      }
		    }
		    // Change events are hooked on each manager's DB document only, so edits to other
		    // sources of a manager are not recorded for undo.
		    System.Xml.XmlDocument d = null;
		    System.Collections.IEnumerator myEnum = null;
		    myEnum = this.DataManagers.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        DataManager fem = ((DataManager)(myEnum.Current));
		        d = fem.DB.Data;
		        d.NodeChanged += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		        d.NodeInserted += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		        d.NodeRemoving += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		    // History is cleared and listeners told there is nothing to undo or redo, since old
		    // operations refer to the replaced documents.
		    this.CurrentOperation = null;
		    this.UndoStack.Clear();
		    this.RedoStack.Clear();
		    if ((this.OperationRecorded != null)) {
		      this.OperationRecorded(this, null, null);
		    }
		  }
		}

		/// <summary>
		/// Loads every .xrd file in the folder; a null path or missing folder loads nothing.
		/// </summary>
		public void LoadRenderers(string RenderersPath)
		{
		  if (!(RenderersPath is null)) {
		    if (Directory.Exists(RenderersPath)) {
		      string[] files = Directory.GetFiles(RenderersPath, ("*." + "xrd"));
		      int i = 0;
		      for (
		      ; (i < files.Length);
		      i = (i + 1)) {
		        string f = files[i];
		        this.LoadOneRenderer(f);
		      }
		    }
		  }
		}


		/// <summary>
		/// Loads every .xpt file in the folder; a null path or missing folder loads nothing.
		/// </summary>
		public void LoadReports(string ReportsPath)
		{
		  if (!(ReportsPath is null)) {
		    if (Directory.Exists(ReportsPath)) {
		      string[] files = Directory.GetFiles(ReportsPath, ("*." + "xpt"));
		      int i = 0;
		      for (
		      ; (i < files.Length);
		      i = (i + 1)) {
		        string f = files[i];
		        this.LoadOneReport(f);
		      }
		    }
		  }
		}
		/// <summary>
		/// Removes, unwatches and disposes each manager's DB source and sets DB to null. Sources
		/// added by LoadOneProject stay in Databases and keep their watchers.
		/// </summary>
		public void UnloadProject()
		{
		  DataManager dm = null;
		  System.Collections.IEnumerator myEnum = null;
		  myEnum = this.DataManagers.GetEnumerator();
		  try {
		    while (myEnum.MoveNext()) {
		      dm = ((DataManager)(myEnum.Current));
		      dm.Databases.Remove(dm.DB);
		      this.UnwatchSource(dm.DB);
		      if ((dm.DB != null)) {
		        if ((dm.DB is System.IDisposable)) {
		          ((System.IDisposable)(dm.DB)).Dispose();
		        }
		        dm.DB = null;
		      }
		    }
		  }
		  finally {
		    if ((myEnum is System.IDisposable)) {
		      ((System.IDisposable)(myEnum)).Dispose();
		    }
		  }
		}
		/// <summary>
		/// Adds a second project's sources next to the loaded ones and returns a handler for each
		/// attached source. With a baseline, files are read from a subfolder named after it: Path
		/// "P" and baseline "B1" read "P\B1". A missing folder is logged and returns null without
		/// adding the project.
		/// </summary>
		public System.Collections.ArrayList LoadOneProject(ProjectHandler Project)
		{
		  System.Collections.ArrayList result = new System.Collections.ArrayList();
		  string dir = Project.Path;
		  Baseline bl = null;
		  if (!string.IsNullOrEmpty(Project.BaselineName)) {
		    dir = Project.Path + "\\" + Project.BaselineName;
		    bl = new Baseline(Project.BaselineName);
		    // The baseline is loaded from the project folder, not from its subfolder.
		    bl.Load(Project.Path);
		    bl.Manager = this;
		  }
		  if (!Directory.Exists(dir)) {
		    LogBook.Add(ErrorLevel.Error, "Data source folder not found : " + dir);
		    return null;
		  }
		  foreach (string f in Directory.GetFiles(dir)) {
		    DataSource db = new DataSource(f);
		    DataManager fem = this.GetDataManagerByName(db.ModelName);
		    if ((fem != null)) {
		      // Unlike LoadProject, DB is not changed; each source is tagged with its project and
		      // baseline, change events are hooked for undo, and the file is watched.
		      db.OwnerProject = Project;
		      db.Baseline = bl;
		      fem.Databases.Add(db);
		      db.Data.NodeChanged += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		      db.Data.NodeInserted += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		      db.Data.NodeRemoving += new System.Xml.XmlNodeChangedEventHandler(this.XmlNodeEventHandler);
		      this.WatchSource(db);
		      result.Add(new DatabaseHandler(fem, db));
		    }
		  }
		  // The project is added even when none of its files matched a model.
		  this.Projects.Add(Project);
		  return result;
		}
		/// <summary>
		/// Returns null when the item's ID names no loaded manager.
		/// </summary>
		public DatabaseHandler GetDatabase(XmlNode Item)
		{
		  DataManager dm = this.GetItemSource(Item);
		  if ((dm == null)) {
		    return null;
		  }
		  return new DatabaseHandler(dm, dm.GetSource(Item));
		}
		/// <summary>
		/// Deactivates the old baseline and activates BL. A baseline with no Path that also fails
		/// to load from the project folder is created, filled with a copy of each file in the
		/// project folder, and saved.
		/// </summary>
		public void SwitchToBaseline(Baseline BL)
		{
		  if ((this.myBaseline != null)) {
		    this.myBaseline.Deactivate();
		  }
		  this.myBaseline = BL;
		  // The && means Load is tried only when BL.Path is null.
		  if ((BL.Path == null) && !BL.Load(this.myProjectPath)) {
		    BL.Create();
		    foreach (string f in Directory.GetFiles(this.myProjectPath)) {
		      // File.Copy with two arguments does not overwrite, so a file already in the baseline
		      // folder makes it throw.
		      File.Copy(f, BL.Path + "\\" + Path.GetFileName(f));
		    }
		    BL.Save();
		  }
		  BL.Manager = this;
		  BL.Activate(this);
		  foreach (DataManager dm in this.DataManagers) {
		    BL.InitImageLists(dm);
		    foreach (DataSource ds in dm.Databases) {
		      // Only sources of the main project follow the active baseline; those loaded with
		      // LoadOneProject keep the one they were given.
		      if ((ds.OwnerProject == null)) {
		        ds.Baseline = BL;
		      }
		    }
		  }
		}
		// A data file changed by another program, or replaced through a rename, raises
		// SourceChanged; the program's own writes are told apart by the file time the source
		// keeps. Its events are handled one at a time, so those of the later writes of a rewrite
		// wait for the question of its first, then find the time the reload read.
		private void WatchSource(DataSource ds)
		{
		  // A source without a file on disk gets no watcher.
		  if ((ds.FileName == null) || !File.Exists(ds.FileName)) {
		    return;
		  }
		  // The watcher covers the source's folder but only this file name.
		  FileSystemWatcher w = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(ds.FileName)), Path.GetFileName(ds.FileName));
		  w.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName;
		  FileSystemEventHandler changed = delegate(object sender, FileSystemEventArgs e) {
		    bool outside = false;
		    lock (w) {
		      lock (ds) {
		        // The check and update of LastWrite happen together under the source's lock. If
		        // LastWrite is 10:00:00 and the file now shows 10:00:05, it is updated and the
		        // event raised; a later event for the same write finds the times equal and stays
		        // silent.
		        if (File.Exists(ds.FileName) && (File.GetLastWriteTime(ds.FileName) != ds.LastWrite)) {
		          ds.LastWrite = File.GetLastWriteTime(ds.FileName);
		          outside = true;
		        }
		      }
		      // SourceChanged is raised while the watcher's lock is still held, which keeps the
		      // next event of this file waiting until listeners return.
		      if (outside && (this.SourceChanged != null)) {
		        this.SourceChanged(this, ds);
		      }
		    }
		  };
		  w.Changed += changed;
		  // RenamedEventArgs derives from FileSystemEventArgs, so the same handler serves renames
		  // through its Invoke method.
		  w.Renamed += changed.Invoke;
		  w.EnableRaisingEvents = true;
		  this.Watchers[ds] = w;
		}
		/// <summary>
		/// Disposing the watcher stops its events; a null source or one never watched is ignored.
		/// </summary>
		private void UnwatchSource(DataSource ds)
		{
		  if ((ds != null) && this.Watchers.ContainsKey(ds)) {
		    ((FileSystemWatcher)this.Watchers[ds]).Dispose();
		    this.Watchers.Remove(ds);
		  }
		}
		/// <summary>
		/// Empties the loaded definitions and projects only; watchers, undo history, sources and
		/// baseline are left as they are.
		/// </summary>
		public void ClearAll()
		{
		  this.DataManagers.Clear();
		  this.Tools.Clear();
		  this.Renderers.Clear();
		  this.Reports.Clear();
		  this.Projects.Clear();
		}
		/// <summary>
		/// Writes only the sources flagged DataChanged, across every manager.
		/// </summary>
		public void SaveAll()
		{
		  System.Collections.IEnumerator myEnum = null;
		  myEnum = this.DataManagers.GetEnumerator();
		  try {
		    while (myEnum.MoveNext()) {
		      DataManager dm = ((DataManager)(myEnum.Current));
		      foreach (DataSource ds in dm.Databases) {
		      if (ds.DataChanged) {
		        ds.WriteDataToDisk();
		      }
		      }
		    }
		  }
		  finally {
		    if ((myEnum is System.IDisposable)) {
		      ((System.IDisposable)(myEnum)).Dispose();
		    }
		  }
		}

		/// <summary>
		/// Uses string.Compare, so the match is case-sensitive; the first manager in load order
		/// with that name is returned, or null.
		/// </summary>
		public DataManager GetDataManagerByName(string Name)
		{
		  DataManager dm = null;
		  System.Collections.IEnumerator myEnum = null;
		  myEnum = this.DataManagers.GetEnumerator();
		  try {
		    while (myEnum.MoveNext()) {
		      dm = ((DataManager)(myEnum.Current));
		      if ((string.Compare(dm.Name, Name) == 0)) {
		        return dm;
		      }
		    }
		  }
		  finally {
		    if ((myEnum is System.IDisposable)) {
		      ((System.IDisposable)(myEnum)).Dispose();
		    }
		  }
		  return null;
		}
		/// <summary>
		/// Builds a clipboard or drag object for a packet. Each item is exported, with links
		/// resolved, into its own document and kept as XML text in StrItems. The packet is stored
		/// as bytes under its type, then every tool may add its own formats. Returns null when the
		/// packet has no items.
		/// </summary>
		public DataObject QueryToolsForDataObject (DataPacket Item)
		{
		  XmlDocument xDoc = null;
		  DataObject result = null;
		  System.Collections.IEnumerator myEnum = null;
		  System.Collections.IEnumerator myEnum2 = null;
		  Tool xt = null;
		  ITool ti = null;
		  // StrItems is refilled from scratch so text from an earlier use of the packet is not
		  // kept.
		  if (Item.StrItems is null) {
		    Item.StrItems = new ArrayList();
		  }
		  else {
		    Item.StrItems.Clear();
		  }
		  if ((Item.Items != null)) {
		    myEnum2 = Item.Items.GetEnumerator();
		    try {
		      while (myEnum2.MoveNext()) {
		        XmlNode n = ((XmlNode)(myEnum2.Current));
		        xDoc = new XmlDocument();
		        this.ExportItem(xDoc, null, n);
		        if ((xDoc.DocumentElement != null)) {
		          Item.StrItems.Add(xDoc.DocumentElement.OuterXml);
		        }
		        if ((xDoc is System.IDisposable)) {
		          ((System.IDisposable)(xDoc)).Dispose();
		        }
		      }
		    }
		    finally {
		      if ((myEnum2 is System.IDisposable)) {
		        ((System.IDisposable)(myEnum2)).Dispose();
		      }
		    }
		    result = new System.Windows.Forms.DataObject();
		    // The key is the packet's runtime type, which QueryToolsForDataPacket looks up as
		    // DataPacket.
		    result.SetData(Item.GetType(), DataPacket.ToByte(Item));
		    myEnum = this.Tools.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        xt = ((Tool)(myEnum.Current));
		        ti = xt.CreateInstance();
		        ti.FillDataObject(result, Item);
		        if ((ti is System.IDisposable)) {
		          ((System.IDisposable)(ti)).Dispose();
		        }
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		  }
		  return result;
		}
		/// <summary>
		/// Reverses QueryToolsForDataObject. When a DataPacket is present, its items are rebuilt
		/// from StrItems, each as the root of a new standalone XmlDocument rather than a node of a
		/// project document. Otherwise each tool in turn tries to build a packet, and the first one
		/// that sets Items wins; null if none does.
		/// </summary>
		public DataPacket QueryToolsForDataPacket (System.Windows.Forms.DataObject o)
		{
		  DataPacket result = null;
		  Type tp = typeof(DataPacket);
		  if (o.GetDataPresent(tp)) {
		    byte[] buf = ((byte[])(o.GetData(tp)));
		    result = ((DataPacket)(DataPacket.ToObject(buf)));
		    if ((result.Items != null)) {
		      result.Items.Clear();
		    }
		    else {
		      result.Items = new ArrayList();
		    }
		    if ((result.StrItems != null)) {
		      System.Collections.IEnumerator myEnum = null;
		      myEnum = result.StrItems.GetEnumerator();
		      try {
		        while (myEnum.MoveNext()) {
		          string s = ((string)(myEnum.Current));
		          XmlDocument xd = new XmlDocument();
		          xd.LoadXml(s);
		          result.Items.Add(xd.DocumentElement);
		        }
		      }
		      finally {
		        if ((myEnum is System.IDisposable)) {
		          ((System.IDisposable)(myEnum)).Dispose();
		        }
		      }
		    }
		  }
		  else {
		    System.Collections.IEnumerator myEnum2 = null;
		    Tool xt = null;
		    ITool ti = null;
		    DataPacket Item = null;
		    myEnum2 = this.Tools.GetEnumerator();
		    try {
		      while (myEnum2.MoveNext()) {
		        xt = ((Tool)(myEnum2.Current));
		        ti = xt.CreateInstance();
		        Item = new DataPacket(this, null);
		        ti.BuildDataPacket(Item, o);
		        if ((Item.Items != null)) {
		          return Item;
		        }
		      }
		    }
		    finally {
		      if ((myEnum2 is System.IDisposable)) {
		        ((System.IDisposable)(myEnum2)).Dispose();
		      }
		    }
		  }
		  return result;
		}
		/// <summary>
		/// Returns the manager named after the comma in the link's TARGETNODE, or null when the
		/// attribute is missing or does not split into exactly two parts.
		/// </summary>
		public DataManager GetDataLinkSource(XmlNode Link)
		{
		  string xpAttrVal = null;
		  string[] parts = null;
		  DataManager result = null;
		  if ((Link.Attributes["TARGETNODE"] != null)) {
		    xpAttrVal = Link.Attributes["TARGETNODE"].Value;
		    if ((xpAttrVal != null)) {
		      char[] separators = {
		        ',',
		      };
		      parts = xpAttrVal.Split(separators);
		      if ((parts.Length == 2)) {
		        result = this.GetDataManagerByName(parts[1]);
		      }
		    }
		  }
		  return result;
		}
		/// <summary>
		/// An ID such as "7,Tasks" gives the "Tasks" manager; a missing ID, a name not loaded, or
		/// any comma count other than one gives null.
		/// </summary>
		public DataManager GetItemSource(XmlNode Item)
		{
		  string[] parts = null;
		  DataManager result = null;
		  if ((Item.Attributes["ID"] != null)) {
		    char[] separators = {
		      ',',
		    };
		    parts = Item.Attributes["ID"].Value.Split(separators);
		    if ((parts.Length == 2)) {
		      result = this.GetDataManagerByName(parts[1]);
		    }
		  }
		  return result;
		}
		public ImageList GetDataSourceImageList(System.Xml.XmlNode i)
		{
		  DataManager im = this.GetItemSource(i);
		  if ((im != null)) {
		    return im.BigIcons;
		  }
		  return null;
		}
		public System.Xml.XmlNodeList FindRelatedLinks(System.Xml.XmlNode Item)
		{
		  return null;
		}
		/// <summary>
		/// Always returns a settings object; renderer, mode and options are filled from the
		/// RENDERER, RENDERMODE and RENDEROPTIONS attributes of the item's model node when present.
		/// A RENDERER name not in Renderers leaves Renderer null.
		/// </summary>
		public RenderSettings GetRenderSettings(System.Xml.XmlNode Item)
		{
		  RenderSettings result = null;
		  IDataModel dm = null;
		  System.Xml.XmlNode n = null;
		  result = new RenderSettings();
		  dm = this.GetModel(Item);
		  if ((dm != null)) {
		    n = dm.GetModelNode(Item);
		  }
		  if ((n != null)) {
		    if ((n.Attributes["RENDERER"] != null)) {
		      result.Renderer = ((RendererHandler)(this.Renderers[n.Attributes["RENDERER"].Value]));
		    }
		    if ((n.Attributes["RENDERMODE"] != null)) {
		      result.Mode = n.Attributes["RENDERMODE"].Value;
		    }
		    if ((n.Attributes["RENDEROPTIONS"] != null)) {
		      result.Options = n.Attributes["RENDEROPTIONS"].Value;
		    }
		  }
		  return result;
		}

		/// <summary>
		/// Copies SourceItem and its subtree into doc, under TargetNode or as the document's root.
		/// A link is replaced by a copy of its target, marked with __LINKID__ holding the link's
		/// own ID, and the target's children are exported in its place.
		/// </summary>
		public void ExportItem (XmlDocument doc, XmlNode TargetNode, XmlNode SourceItem)
		{
		  XmlNode newNode = null;
		  XmlNode destNode = null;
		  System.Collections.IEnumerator myEnum = null;
		  XmlNode r = null;
		  XmlNode LinkTarget = this.ResolveDataLink(SourceItem);
		  if ((LinkTarget != null)) {
		    // ImportNode without deep copy takes the element and its attributes, so the copy keeps
		    // the target's ID; children are added by the recursion below.
		    newNode = doc.ImportNode(LinkTarget, false);
		    newNode.Attributes.Append(doc.CreateAttribute("__LINKID__"));
		    newNode.Attributes["__LINKID__"].Value = SourceItem.Attributes["ID"].Value;
		  }
		  else {
		    newNode = doc.ImportNode(SourceItem, false);
		    LinkTarget = SourceItem;
		  }
		  if ((TargetNode == null)) {
		    r = doc.AppendChild(newNode);
		  }
		  else {
		    r = TargetNode.AppendChild(newNode);
		  }
		  if (LinkTarget.HasChildNodes) {
		    myEnum = LinkTarget.ChildNodes.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        newNode = ((XmlNode)(myEnum.Current));
		        // Walks from TargetNode up through its ancestors; a child whose ID already appears
		        // there means a link loop. Example: exporting item "1,M", which holds a link back
		        // to "1,M", reaches a child whose ID matches an ancestor. The loop is logged and
		        // this level returns, leaving its remaining children unexported.
		        destNode = TargetNode;
		        while ((destNode != null)) {
		          if (((destNode.Attributes != null) 
		                      && ((destNode.Attributes["ID"] != null) 
		                      && ((newNode.Attributes != null) && (newNode.Attributes["ID"] != null)
		                      && (destNode.Attributes["ID"].Value == newNode.Attributes["ID"].Value))))) {
		            LogBook.Add(ErrorLevel.Error, "Infinite loop detected", newNode, ("Check the links related to the item " + DataManager.GetFullPath(destNode)));
		            return;
		          }
		          destNode = destNode.ParentNode;
		        }
		        this.ExportItem(doc, r, newNode);
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		  }
		}
		/// <summary>
		/// Drops Item onto TargetNode with the effect the target's manager allows. Move and Copy
		/// both import a copy here; Link adds a link, first copying the item into a nest chosen by
		/// its own manager when forceCopyLinkTargets is set. Returns null when no manager owns the
		/// target or the drop is refused.
		/// </summary>
		public XmlNode ImportItem (XmlNode TargetNode, XmlNode Item, bool forceCopyLinkTargets)
		{
		  DataManager targetManager = null;
		  XmlNode newNode = null;
		  XmlNode s = null;
		  DataManager itemManager = null;
		  targetManager = this.GetItemSource(TargetNode);
		  if ((targetManager == null)) {
		    return null;
		  }
		  DragDropEffects eff = targetManager.CanDropItem(TargetNode, Item);
		  switch (eff) {
		    case DragDropEffects.Move:
		    case DragDropEffects.Copy:
		      newNode = targetManager.ImportItem(TargetNode, Item);
		      break;
		    case DragDropEffects.Link:
		      itemManager = this.GetItemSource(Item);
		      if ((itemManager != null)) {
		        if (forceCopyLinkTargets) {
		          s = itemManager.FindANest(Item);
		          s = itemManager.ImportItem(s, Item);
		          newNode = targetManager.AddLink(TargetNode, s);
		        }
		        else {
		          newNode = targetManager.AddLink(TargetNode, Item);
		        }
		      }
		      break;
		    default:
		      break;
		  }
		  return newNode;
		}

		/// <summary>
		/// When the action refuses multiple items and more than one is given, one process is
		/// scheduled per item, each with a packet holding only that item and sharing the same
		/// Parameters table; the last one is returned. Three items give three processes and return
		/// the third.
		/// </summary>
		public ActionProcess PerformAction (Action Act, System.Collections.Hashtable Parameters, DataPacket DataContext)
		{
		  ActionProcess result = null;
		  DataPacket pL = null;
		  System.Collections.IEnumerator myEnum = null;
		  XmlNode Dt = null;
		  if ((!Act.MultiSelectAllowed && (DataContext.Items.Count > 1))) {
		    myEnum = DataContext.Items.GetEnumerator();
		    try {
		      while (myEnum.MoveNext()) {
		        Dt = ((XmlNode)(myEnum.Current));
		        pL = new DataPacket(DataContext.Manager, null, DataContext.Baseline);
		        pL.Items = new ArrayList();
		        pL.Items.Add(Dt);
		        result = new ActionProcess(Act, this.Container);
		        result.Parameters = Parameters;
		        result.DataContext = pL;
		        ActionProcess.ScheduleProcess(result);
		      }
		    }
		    finally {
		      if ((myEnum is System.IDisposable)) {
		        ((System.IDisposable)(myEnum)).Dispose();
		      }
		    }
		  }
		  else {
		    result = new ActionProcess(Act, this.Container);
		    result.Parameters = Parameters;
		    result.DataContext = DataContext;
		    ActionProcess.ScheduleProcess(result);
		  }
		  return result;
		}
		/// <summary>
		/// Runs the first action named Trigger found by walking tools in load order and, within
		/// each, its Actions values; logs a warning and returns null when none matches.
		/// </summary>
		public ActionProcess PerformTrigger (string Trigger, System.Collections.Hashtable Parameters, DataPacket DataContext)
		{
		  System.Collections.IEnumerator myEnum = null;
		  System.Collections.IEnumerator myEnum2 = null;
		  Tool t = null;
		  Action a = null;
		  myEnum2 = this.Tools.GetEnumerator();
		  try {
		    while (myEnum2.MoveNext()) {
		      t = ((Tool)(myEnum2.Current));
		      myEnum = t.Actions.Values.GetEnumerator();
		      try {
		        while (myEnum.MoveNext()) {
		          a = ((Action)(myEnum.Current));
		          if ((a.Name == Trigger)) {
		            return this.PerformAction(a, Parameters, DataContext);
		          }
		        }
		      }
		      finally {
		        if ((myEnum is System.IDisposable)) {
		          ((System.IDisposable)(myEnum)).Dispose();
		        }
		      }
		    }
		  }
		  finally {
		    if ((myEnum2 is System.IDisposable)) {
		      ((System.IDisposable)(myEnum2)).Dispose();
		    }
		  }
		  LogBook.Add(ErrorLevel.Warning, ("Trigger " + (Trigger + " has not been found in the current tools.")));
		  return null;
		}
		/// <summary>
		/// Change events are kept only while an operation is open; changes made outside one cannot
		/// be undone. NodeRemoving fires before removal, so the node is still in place when it is
		/// recorded.
		/// </summary>
		public void XmlNodeEventHandler (object sender, System.Xml.XmlNodeChangedEventArgs e)
		{
		  if ((this.CurrentOperation != null)) {
		    this.CurrentOperation.AddTransaction(e);
		  }
		}
		/// <summary>
		/// A second start while one is open is ignored, so its changes join the open operation
		/// under the first name.
		/// </summary>
		public void StartUserOperation (string Name)
		{
		  if ((this.CurrentOperation == null)) {
		    this.CurrentOperation = new UserOperation(Name);
		  }
		}
		/// <summary>
		/// Pushing a new operation clears redo, since redone steps no longer follow the current
		/// state. The operation is pushed even when it recorded no changes.
		/// </summary>
		public void EndUserOperation ()
		{
		  if ((this.CurrentOperation != null)) {
		    this.UndoStack.Push(this.CurrentOperation);
		    this.RedoStack.Clear();
		    if ((this.OperationRecorded != null)) {
		      this.OperationRecorded(this, this.CurrentOperation, null);
		    }
		    this.CurrentOperation = null;
		  }
		}
		/// <summary>
		/// Drops the open operation without reverting the changes it recorded; they stay in the
		/// documents but cannot be undone.
		/// </summary>
		public void CancelUserOperation ()
		{
		  if ((this.CurrentOperation != null)) {
		    if ((this.CurrentOperation is System.IDisposable)) {
		      ((System.IDisposable)(this.CurrentOperation)).Dispose();
		    }
		    this.CurrentOperation = null;
		  }
		}
		// the sources an undone or redone operation touched hold changes to save
		private void MarkChanged (UserOperation op)
		{
		  foreach (DataManager dm in this.DataManagers) {
		    foreach (DataSource ds in dm.Databases) {
		      if (op.Touches(ds.Data)) {
		        ds.DataChanged = true;
		      }
		    }
		  }
		}
		/// <summary>
		/// Pops the top operation, reverts it, flags its sources as changed and pushes it onto
		/// redo. Undo stack [A, B] with B on top undoes B and raises the event with (A, B). With an
		/// empty stack the event is still raised, with both arguments null.
		/// </summary>
		public void Undo ()
		{
		  UserOperation op = null;
		  UserOperation undone = null;
		  if ((this.UndoStack.Count > 0)) {
		    op = ((UserOperation)(this.UndoStack.Pop()));
		  }
		  if ((op != null)) {
		    op.Undo();
		    this.MarkChanged(op);
		    undone = op;
		    this.RedoStack.Push(op);
		  }
		  if ((this.UndoStack.Count > 0)) {
		    op = ((UserOperation)(this.UndoStack.Peek()));
		    if ((this.OperationUndone != null)) {
		      this.OperationUndone(this, op, undone);
		    }
		  }
		  else {
		    if ((this.OperationUndone != null)) {
		      this.OperationUndone(this, null, undone);
		    }
		  }
		}
		/// <summary>
		/// Mirrors Undo: redo stack [C, D] with D on top reapplies D, pushes it onto undo and
		/// raises the event with (D, C).
		/// </summary>
		public void Redo ()
		{
		  UserOperation op = null;
		  UserOperation redone = null;
		  if ((this.RedoStack.Count > 0)) {
		    op = ((UserOperation)(this.RedoStack.Pop()));
		  }
		  if ((op != null)) {
		    op.Redo();
		    this.MarkChanged(op);
		    redone = op;
		    this.UndoStack.Push(redone);
		  }
		  if ((this.RedoStack.Count > 0)) {
		    op = ((UserOperation)(this.RedoStack.Peek()));
		    if ((this.OperationRedone != null)) {
		      this.OperationRedone(this, redone, op);
		    }
		  }
		  else {
		    if ((this.OperationRedone != null)) {
		      this.OperationRedone(this, redone, null);
		    }
		  }
		}
	}
}
