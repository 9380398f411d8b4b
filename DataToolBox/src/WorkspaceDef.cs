/*
 * Loads, validates and saves the XML definition of a workspace folder, and resolves the folder's
 * subfolder paths for the rest of the tool. A workspace is opened either from a folder, where the
 * constructor sets defaults and reads the single .xws file found there, or from a chosen file
 * through ReadWorkspaceFile. Both routes set the static WorkspaceDirectory that
 * RelativeToAbsolutePath and AbsoluteToRelativePath use, so the workspace read last decides how
 * every later relative path resolves. IsValid reports whether the last read passed XML loading,
 * schema validation and the required-element checks. SaveWorkspaceFile writes back only the
 * baseline and data-source entries into the loaded document.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Collections;

namespace DataToolBox;

public class WorkspaceDef : ICloneable
{
    /// <summary>
    /// Loaded definition document, kept after reading so SaveWorkspaceFile can rewrite parts of it
    /// and save the rest as read.
    /// </summary>
    private XmlDocument FileData;
    /// <summary>
    /// Absolute path of the definition file last read; SaveWorkspaceFile writes back to it, and it
    /// stays null until ReadWorkspaceFile finds an existing file.
    /// </summary>
    private string File;
    private XmlSchemaSet Schemas;
    private ValidationEventHandler myXMLValidationHandler;
    /// <summary>
    /// Cleared by a load error, by the schema validation handler or by the required-path checks;
    /// ReadWorkspaceFile resets it to true at its start.
    /// </summary>
    private bool XmlIsValid;
    /// <summary>
    /// Backs IsValid: false from construction until a read completes every check, or true right
    /// away for a construction with a null folder.
    /// </summary>
    private bool WrkspcIsValid;

    public string RootPath;
    public string ProjectDataPath;
    public string ModelsPath;
    public string ToolsPath;
    public string RenderersPath;
    public string ReportsPath;
    public string TypesPath;
    public string Name;
    public string AboutText;
    public string Author;
    public Image Icon;
    public string HelpFile;
    public bool ShowSplashScreen;
    public int SplashScreenDuration;
    public string SplashScreenBitmap;
    public ImageLayout BgLayout;
    public string BgImage;
    /// <summary>
    /// Shared by all instances: the workspace folder with a trailing backslash, set by the folder
    /// constructor and overwritten by each ReadWorkspaceFile.
    /// </summary>
    public static string WorkspaceDirectory;
    /// <summary>
    /// Created once, by the first run of the folder constructor, and reused by later instances.
    /// </summary>
    public static LogManager.LogBook SystemLogbook;
    public static LogManager.ILogbookWriter SystemLogger;
    public static ToolInterfaces.IDataManager DataManager;
    public static ToolInterfaces.IWorkspace Workspace;
    public string BaselineName;
    public ArrayList ProjectsDataPath = new ArrayList(); // the other data-source folders (ProjectHandler), DATASOURCE elements

    public string ID
    {
        get {
            // Falls back to Name when the root element or its ID attribute is absent.
            return (FileData.DocumentElement != null && FileData.DocumentElement.Attributes["ID"] != null) ? FileData.DocumentElement.Attributes["ID"].Value : Name;
        }
    }

    public bool Locked
    {
        get {
            // True only when the root carries LOCKED with exactly "YES"; "yes" or a missing
            // attribute gives false.
            return FileData.DocumentElement != null && FileData.DocumentElement.Attributes["LOCKED"] != null && FileData.DocumentElement.Attributes["LOCKED"].Value == "YES";
        }
    }

    private void XsdValidationEventHandler(object sender, ValidationEventArgs e)
    {
        // Any schema event, a warning included, marks the document invalid; the message is logged
        // at the matching level.
        this.XmlIsValid = false;
        switch (e.Severity)
        {
            case XmlSeverityType.Error:
                LogManager.LogBook.Add(LogManager.ErrorLevel.Error, e.Message);
                break;
            case XmlSeverityType.Warning:
                LogManager.LogBook.Add(LogManager.ErrorLevel.Warning, e.Message);
                break;
        }
    }

    /// <summary>
    /// Opens a workspace from a folder. With a null folder only the logging and schema setup run,
    /// and the instance counts as valid and is ready for ReadWorkspaceFile. An existing folder gets
    /// default fields and subfolder paths, and its definition is then read only when exactly one
    /// .xws file is present.
    /// </summary>
    public WorkspaceDef(string InitDir)
    {
        string[] AnyXMLDocFiles;
        DirectoryInfo WrkspcDir = null;
        AnyXMLDocFiles = null;
        LogManager.LogbookWriter l = null;

        this.WrkspcIsValid = false;
        // Default, system-wide logbook and logger
        if(SystemLogbook == null)
        {
            SystemLogbook = new LogManager.LogBook();
            SystemLogbook.Name = "System Logbook";
            SystemLogbook.Logger = "ZENROVEX";
            SystemLogbook.Levels = 255;
            SystemLogbook.AttachToFile(System.Windows.Forms.Application.StartupPath + @"\system.log");
            SystemLogbook.Activate();
        }
        if(SystemLogger == null)
        {
            l = new LogManager.LogbookWriter();
            l.Author = "ZENROVEX";
            SystemLogger = l;
        }
        
        this.FileData = new XmlDocument();
        this.myXMLValidationHandler = new ValidationEventHandler(this.XsdValidationEventHandler);
        this.Schemas = new XmlSchemaSet();
        try {
            this.Schemas.Add("http://the.zenrovex.example/workspaces", System.Windows.Forms.Application.StartupPath + @"\WORKSPACES.xsd");
        }
        catch(FileNotFoundException fnf) {
            SystemLogger.ShowError("The following schema (XSD) is missing : " + fnf.FileName);
            // Leaving here still runs the finally block, so the schema set is compiled before the
            // constructor returns with the instance invalid.
            goto Term;
        }
        finally {
            Schemas.Compile();
        }

        if(InitDir == null)
        {
            /* Nothing to do */
            this.WrkspcIsValid = true;
        }
        else
        {
            if(Directory.Exists(InitDir))
            {
                WrkspcDir = new DirectoryInfo(InitDir);
                this.Name = string.Copy(WrkspcDir.Name);
            }
            else
            {
                SystemLogger.ShowError("Workspace '" + InitDir + "' not found.");
                goto Term;
            }
            this.AboutText = "No description";
            this.HelpFile = null;
            this.Icon = null;
            this.Author = null;
            this.ShowSplashScreen = false;
            this.SplashScreenBitmap = null;
            this.SplashScreenDuration = 0;
            this.BgLayout = ImageLayout.Tile;
            this.BgImage = null;

            // Must be set before the path calls below, which prefix it; for example C:\W becomes
            // C:\W\ and ModelsPath becomes C:\W\Models.
            WorkspaceDirectory = string.Copy(InitDir);
            if(!WorkspaceDirectory.EndsWith(@"\"))
                WorkspaceDirectory += @"\";

            this.RootPath = WorkspaceDirectory;
            this.ProjectDataPath = RelativeToAbsolutePath("Project");
            this.ModelsPath = RelativeToAbsolutePath("Models");
            this.ToolsPath = RelativeToAbsolutePath("Tools");
            this.RenderersPath = RelativeToAbsolutePath("Renderers");
            this.ReportsPath = RelativeToAbsolutePath("Reports");
            this.TypesPath = RelativeToAbsolutePath("Types");

            // Only a count of exactly one is read; zero or several definition files leave
            // WrkspcIsValid false.
            AnyXMLDocFiles = Directory.GetFiles(InitDir,"*." + "xws");
            if(AnyXMLDocFiles.Length == 1)
            {
                this.ReadWorkspaceFile(AnyXMLDocFiles[0]);
            }
        }
Term:
;
    }

    /// <summary>
    /// Sets up the document and schema set without touching the shared loggers or
    /// WorkspaceDirectory; a missing schema file is ignored, and the instance stays invalid until a
    /// read succeeds.
    /// </summary>
    public WorkspaceDef()
    {
        this.WrkspcIsValid = false;
        this.FileData = new XmlDocument();
        this.myXMLValidationHandler = new ValidationEventHandler(this.XsdValidationEventHandler);
        this.Schemas = new XmlSchemaSet();
        try {
            this.Schemas.Add("http://the.zenrovex.example/workspaces", System.Windows.Forms.Application.StartupPath + @"\WORKSPACES.xsd");
        }
        catch(FileNotFoundException) {
            goto Term;
        }
        finally {
            Schemas.Compile();
        }

Term:
;
    }

    public string WorkspaceFile
    {
        get {
            return this.File;
        }
    }

    public bool IsValid 
    {
        get {
            return this.WrkspcIsValid;
        }
    }

    /// <summary>
    /// Reads and checks a definition file in stages: existence, well-formed XML, schema validation,
    /// a WORKSPACE root with a NAME, then the child elements. Each failed stage is reported and
    /// leaves WrkspcIsValid false; only a read that reaches the end with XmlIsValid still true
    /// makes the workspace valid.
    /// </summary>
    public void ReadWorkspaceFile(string WrkSpcFile)
    {
        string StrVal = null;
        string align = null;
        FileInfo FileInfo = null;

        // Whitespace trimmed from each child's text, so values written across several lines still
        // form usable paths.
        char[] ws_nl = new char[] { ' ', '\t', '\n', '\r' };

        this.XmlIsValid = true;
        this.WrkspcIsValid = false;

        if(!System.IO.File.Exists(WrkSpcFile))
        {
            SystemLogger.ShowError("Workspace definition file not found : " + WrkSpcFile);
            goto EndFunc;
        }

        // Relative names resolve against the application folder, not the current directory.
        this.File = System.IO.Path.IsPathRooted(WrkSpcFile) ? WrkSpcFile : System.Windows.Forms.Application.StartupPath + @"\" + WrkSpcFile;

        FileInfo = new FileInfo(this.File);
        this.FileData.PreserveWhitespace = false;
        // With no resolver, external DTDs or entities referenced by the file are not fetched.
        this.FileData.XmlResolver = null;
        try {
            this.FileData.Load(this.File);
        }
        catch(XmlException xe) {
            SystemLogger.ShowError(@"Invalid Workspace Definition. Not a valid XML document :" + '\n' + xe.Message);
            this.XmlIsValid = false;
        }

        if(this.XmlIsValid)
        {
            this.FileData.Schemas = this.Schemas;
            try {
                // Schema problems arrive through the handler, which clears XmlIsValid instead of
                // throwing.
                this.FileData.Validate(this.myXMLValidationHandler);
            }
            catch(InvalidOperationException ioe) {
                SystemLogger.ShowError(@"Invalid Workspace Definition. Not a valid XML document :" + '\n' + ioe.Message);
                this.XmlIsValid = false;
            }
        }

        if(this.XmlIsValid && (FileData.DocumentElement != null))
        {
            if(FileData.DocumentElement.Name != "WORKSPACE")
            {
                SystemLogger.ShowError("Invalid Workspace Definition. No WORKSPACE element.");
                goto EndFunc;
            }
             
            if(FileData.DocumentElement.Attributes["NAME"] != null)
                this.Name = FileData.DocumentElement.Attributes["NAME"].Value;
            else
            {
                SystemLogger.ShowError("Invalid Workspace Definition. NAME is undefined");
                goto EndFunc;
            }

            // From here paths resolve relative to the folder holding the file, and they are reset
            // to their defaults before the children may override them. The data-source list is
            // emptied so that a second read does not append to the first.
            this.RootPath = string.Copy(FileInfo.DirectoryName) + '\\';
            WorkspaceDirectory = this.RootPath;
            this.ProjectDataPath = RelativeToAbsolutePath("Project");
            this.ModelsPath = RelativeToAbsolutePath("Models");
            this.ToolsPath = RelativeToAbsolutePath("Tools");
            this.RenderersPath = RelativeToAbsolutePath("Renderers");
            this.ReportsPath = RelativeToAbsolutePath("Reports");
            this.TypesPath = RelativeToAbsolutePath("Types");
            this.ProjectsDataPath.Clear();

            foreach(XmlNode WrkspcValue in FileData.DocumentElement.ChildNodes)
            {
                // Children are matched by qualified name. A repeated element overrides the earlier
                // one, except DATASOURCE, which adds one ProjectHandler per element, with an empty
                // baseline when its BASELINE attribute is missing.
                StrVal = WrkspcValue.InnerText.Trim(ws_nl);

                if(WrkspcValue.Name == "MODELSPATH")
                    this.ModelsPath = RelativeToAbsolutePath(StrVal);

                if(WrkspcValue.Name == "PROJECTPATH")
                    this.ProjectDataPath = RelativeToAbsolutePath(StrVal);
                
                if(WrkspcValue.Name == "REPORTSPATH")
                    this.ReportsPath = RelativeToAbsolutePath(StrVal);
                
                if(WrkspcValue.Name == "RENDERERSPATH")
                    this.RenderersPath = RelativeToAbsolutePath(StrVal);

                if(WrkspcValue.Name == "TOOLSPATH")
                    this.ToolsPath = RelativeToAbsolutePath(StrVal);

                if(WrkspcValue.Name == "TYPESPATH")
                    this.TypesPath = RelativeToAbsolutePath(StrVal);

                if(WrkspcValue.Name == "BASELINE")
                    this.BaselineName = StrVal;

                if(WrkspcValue.Name == "DATASOURCE")
                    this.ProjectsDataPath.Add(new ToolInterfaces.ProjectHandler(RelativeToAbsolutePath(StrVal), (WrkspcValue.Attributes["BASELINE"] != null) ? WrkspcValue.Attributes["BASELINE"].Value : ""));

                if(WrkspcValue.Name == "DESCRIPTION")
                    this.AboutText = StrVal;

                if(WrkspcValue.Name == "AUTHOR")
                    this.Author = StrVal;

                if(WrkspcValue.Name == "HELPFILE")
                    this.HelpFile = RelativeToAbsolutePath(StrVal);

                if(WrkspcValue.Name == "ICON")
                {
                    // Only a missing image is caught and logged; the icon then keeps its previous
                    // value.
                    try {
                        this.Icon = Image.FromFile(RelativeToAbsolutePath(StrVal));
                    }
                    catch(FileNotFoundException) {
                        SystemLogger.WriteError("Workspace Icon file not found :" + StrVal);
                    }
                }

                if(WrkspcValue.Name == "SPLASHSCREEN")
                {
                    this.SplashScreenBitmap = RelativeToAbsolutePath(StrVal);
                    // DURATION is parsed with int.Parse, so a non-numeric value throws out of this
                    // method; without the attribute, 10 is used. The splash shows only for a
                    // positive duration and an existing bitmap, so DURATION="0" hides it.
                    if(WrkspcValue.Attributes["DURATION"] != null)
                        this.SplashScreenDuration = int.Parse(WrkspcValue.Attributes["DURATION"].Value);
                    else
                        this.SplashScreenDuration = 10; // Default value
                    this.ShowSplashScreen = ((this.SplashScreenDuration > 0) && System.IO.File.Exists(this.SplashScreenBitmap));
                }

                if(WrkspcValue.Name == "BACKGROUNDIMAGE")
                {
                    this.BgImage = RelativeToAbsolutePath(StrVal);
                    if(WrkspcValue.Attributes["LAYOUT"] != null)
                    {
                        // Layout matching ignores case; an unknown value keeps the current
                        // BgLayout, which is Tile after a folder construction.
                        align = WrkspcValue.Attributes["LAYOUT"].Value.ToLower();

                        if(align == "tile")
                            this.BgLayout = ImageLayout.Tile;
                        if(align == "zoom")
                            this.BgLayout = ImageLayout.Zoom;
                        if(align == "stretch")
                            this.BgLayout = ImageLayout.Stretch;
                        if(align == "center")
                            this.BgLayout = ImageLayout.Center;
                        if(align == "none")
                            this.BgLayout = ImageLayout.None;
                    }
                }
                
            } // foreach node
            
            if(this.ModelsPath == null)
            {
                SystemLogger.WriteError(@"Invalid Workspace Definition. No path for models.");
                this.XmlIsValid = false;
            }

            if(this.ProjectDataPath == null)
            {
                SystemLogger.WriteError(@"Invalid Workspace Definition. No path for project data.");
                this.XmlIsValid = false;
            }

            if(this.ToolsPath == null)
            {
                SystemLogger.WriteError(@"Invalid Workspace Definition. No path for tools.");
                this.XmlIsValid = false;
            }
        }

        // The early exits above jump past this line, so a missing WORKSPACE root or NAME also
        // leaves the workspace invalid.
        if(this.XmlIsValid)
            this.WrkspcIsValid = true;
EndFunc:
;
    }

    /// <summary>
    /// Rewrites the loaded document in place and saves it to the file last read. Every DATASOURCE
    /// child is dropped whatever its prefix, an existing BASELINE element takes BaselineName, and
    /// one DATASOURCE per ProjectsDataPath entry is appended. Other elements, paths included, are
    /// saved as read, and no BASELINE element is added if none exists.
    /// </summary>
    public void SaveWorkspaceFile()
    {
        XmlElement Src = null;

        if(this.FileData != null && this.FileData.DocumentElement != null)
        {
            foreach(XmlNode node in FileData.DocumentElement.SelectNodes("*[local-name()='DATASOURCE']"))
                FileData.DocumentElement.RemoveChild(node);
            foreach(XmlNode WrkspcValue in FileData.DocumentElement.ChildNodes)
            {
                if(WrkspcValue.Name == "BASELINE")
                    WrkspcValue.InnerText = this.BaselineName;
            }
            foreach(ToolInterfaces.ProjectHandler Prj in this.ProjectsDataPath)
            {
                // Created in the root's namespace, with its path stored relative to
                // WorkspaceDirectory when the path lies under it.
                Src = FileData.CreateElement("DATASOURCE", FileData.DocumentElement.NamespaceURI);
                Src.InnerText = AbsoluteToRelativePath(Prj.Path);
                if(!string.IsNullOrEmpty(Prj.BaselineName))
                    Src.SetAttribute("BASELINE", Prj.BaselineName);
                FileData.DocumentElement.AppendChild(Src);
            }
            FileData.Save(this.File);
        }
    }

    static WorkspaceDef()
    {
    }

    public object Clone()
    {
        // Shallow copy, except the document, which is cloned, and the data-source list, which
        // becomes a new list holding the same ProjectHandler objects; Icon and the schema set stay
        // shared.
        WorkspaceDef Copy = (WorkspaceDef)this.MemberwiseClone();
        Copy.FileData = (XmlDocument)this.FileData.Clone();
        Copy.ProjectsDataPath = new ArrayList(this.ProjectsDataPath);
        return Copy;
    }

    /// <summary>
    /// Asks definition files of the given kind, copies them into the workspace's folder for
    /// that kind and returns the elements read from them (null when nothing is chosen).
    /// </summary>
    public static BaseWorkspaceElement[] AddElementsFromRepository(WorkspaceDef Wrk, WorkspaceElementType Type)
    {
        OpenFileDialog Dlg = new OpenFileDialog();
        string Dest = null;
        ArrayList Elements = new ArrayList();
        XmlDocument Def = null;
        BaseWorkspaceElement Elt = null;

        Dlg.Multiselect = true;
        Dlg.CheckFileExists = true;
        // Type picks the file filter and destination folder; every type other than Tool and
        // Renderer, DataManager included, uses the models folder and .xml files.
        switch(Type)
        {
            case WorkspaceElementType.Tool:
                Dlg.Filter = "Tool definition (*.xtl)|*.xtl";
                Dest = Wrk.ToolsPath;
                break;
            case WorkspaceElementType.Renderer:
                Dlg.Filter = "Renderer definition (*.xrd)|*.xrd";
                Dest = Wrk.RenderersPath;
                break;
            default:
                Dlg.Filter = "Data model (*.xml)|*.xml";
                Dest = Wrk.ModelsPath;
                break;
        }
        Dlg.Title = "Add to the workspace";
        if(Dlg.ShowDialog() != DialogResult.OK)
            return null;
        if(!Directory.Exists(Dest))
            Directory.CreateDirectory(Dest);
        foreach(string f in Dlg.FileNames)
        {
            string Copy = System.IO.Path.Combine(Dest, System.IO.Path.GetFileName(f));
            // The copy is skipped when the chosen file already is the destination, which would
            // otherwise mean copying a file onto itself; existing files are overwritten.
            if(System.IO.Path.GetFullPath(f) != System.IO.Path.GetFullPath(Copy))
                System.IO.File.Copy(f, Copy, true);
            // DataManager elements are built from the copied path; for the others the copy is
            // loaded, and any type other than Tool becomes a RendererHandler.
            if(Type == WorkspaceElementType.DataManager)
                Elt = new DataManager(Copy);
            else
            {
                Def = new XmlDocument();
                Def.Load(Copy);
                if(Type == WorkspaceElementType.Tool)
                    Elt = new Tool(Def.DocumentElement);
                else
                    Elt = new RendererHandler(Def.DocumentElement);
            }
            // Points at the copy inside the workspace, so RemoveElement later deletes that copy
            // and not the repository file.
            Elt.DefinitionFile = Copy;
            Elements.Add(Elt);
        }
        return (BaseWorkspaceElement[])Elements.ToArray(typeof(BaseWorkspaceElement));
    }

    /// <summary>
    /// Removes an element from the workspace: its definition file is deleted.
    /// </summary>
    public void RemoveElement(BaseWorkspaceElement Elt)
    {
        // Only the definition file is deleted; nothing else about the element changes here, and a
        // null or already missing file is ignored.
        if(Elt.DefinitionFile != null && System.IO.File.Exists(Elt.DefinitionFile))
            System.IO.File.Delete(Elt.DefinitionFile);
    }

    public static string AbsoluteToRelativePath(string p)
    {
        // Strips the WorkspaceDirectory prefix: with C:\W\, the path C:\W\Data\P1 gives Data\P1,
        // while a path elsewhere, or null, comes back unchanged.
        return ((p != null) && (p.StartsWith(WorkspaceDef.WorkspaceDirectory))) ? string.Copy(p).Substring(WorkspaceDef.WorkspaceDirectory.Length) : p;
    }

    public static string RelativeToAbsolutePath(string p)
    {
        // Prefixes non-rooted paths with WorkspaceDirectory, so Models gives C:\W\Models, while
        // rooted paths and null pass through; the result depends on whichever workspace last set
        // the shared directory.
        return ((p != null) && (!System.IO.Path.IsPathRooted(p))) ? WorkspaceDef.WorkspaceDirectory + p : p;
    }

    /// <summary>
    /// Lets the user pick a workspace folder; returns null on cancel, otherwise a folder-built
    /// instance whose IsValid must still be checked.
    /// </summary>
    public static WorkspaceDef SelectWorkspace()
    {
        FolderBrowserDialog WorkspaceDialog = null;
        WorkspaceDef CurrentWrkspc;
        String FolderName = null;

        WorkspaceDialog = new FolderBrowserDialog();

        WorkspaceDialog.Description = "Please select a folder that contains your workspace. This folder should contain the following items : a 'Model' sub-dir and a 'Project' sub-dir.";
        WorkspaceDialog.RootFolder = Environment.SpecialFolder.MyComputer;
        WorkspaceDialog.ShowNewFolderButton = false;
        WorkspaceDialog.SelectedPath = System.Windows.Forms.Application.StartupPath;

        DialogResult result = WorkspaceDialog.ShowDialog();
        if (result == DialogResult.OK)
        {
            FolderName = WorkspaceDialog.SelectedPath;
            CurrentWrkspc = new WorkspaceDef(FolderName);
        }
        else
        {
            CurrentWrkspc = null;
        }

        return CurrentWrkspc;
    }

    /// <summary>
    /// Lets the user pick a definition file, starting in InitDir or else the application folder,
    /// and returns null on cancel. The instance is built without a folder, so fields the folder
    /// constructor gives defaults, such as AboutText, stay unset unless the file supplies them.
    /// </summary>
    public static WorkspaceDef SelectWorkspaceFile(string InitDir)
    {
        OpenFileDialog NewWorkspaceFileDlg = null;
        WorkspaceDef WrkSpcDef = null;

        NewWorkspaceFileDlg = new OpenFileDialog();
        NewWorkspaceFileDlg.CheckFileExists = true;
        NewWorkspaceFileDlg.DefaultExt = "xws";
        NewWorkspaceFileDlg.Filter = 
            "Workspace Definition (*." + "xws" + ")" + "|*."
            + "xws" + "|All files (*.*)|*.*";
        NewWorkspaceFileDlg.FilterIndex = 1;
        NewWorkspaceFileDlg.Title = "Open a Workspace Definition";
        NewWorkspaceFileDlg.Multiselect = false;
        NewWorkspaceFileDlg.FileName = "";
        
        WrkSpcDef = null;
        if(InitDir != null)
            NewWorkspaceFileDlg.InitialDirectory = InitDir;
        else
            NewWorkspaceFileDlg.InitialDirectory = System.Windows.Forms.Application.StartupPath;

        if(NewWorkspaceFileDlg.ShowDialog() == DialogResult.OK)
        {
            WrkSpcDef = new WorkspaceDef(null);
            WrkSpcDef.ReadWorkspaceFile(NewWorkspaceFileDlg.FileName);
        }
        return WrkSpcDef;
    }
}
