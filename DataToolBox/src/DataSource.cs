/*
 * Keeps one XML data document together with the file it is read from and written to. A source is
 * either opened on an existing file by the path constructor, or made empty and then given a path
 * and a fresh root element by InitNewDataSource. Reads and saves both record the file's write time
 * in LastWrite. The remaining methods look nodes up by ID or element name, build node paths and
 * read the root's LASTID counter.
 */
using System;
using System.Xml;
using System.IO;

namespace DataToolBox {
  public class DataSource : ToolInterfaces.IDataSource {

    /// <summary>
    /// Path of the file; null means there is no file, and reading and saving then do nothing.
    /// </summary>
    private string DataSourceName;
    public XmlDocument Data;
    public string ModelName;
    /// <summary>
    /// Nothing here sets this; the constructors, saving and reloading all clear it.
    /// </summary>
    public bool  DataChanged;
    public ToolInterfaces.ProjectHandler OwnerProject; // null for the sources of the workspace's project
    public Baseline Baseline;                          // the baseline this source was opened on
    internal DateTime LastWrite;                       // time of the file when last read or written

    public string FileName {
      get { return DataSourceName; }
    }

    public string Name {
      get { return Path.GetFileNameWithoutExtension(DataSourceName); }
    }

    public string Title {
      get { return GetAttrValue(Data.DocumentElement, "TITLE"); }
    }

    // a source of a closed baseline, or a read-only file, can't be changed
    public bool IsReadOnly {
      get {
        return (Baseline != null && Baseline.State == ToolInterfaces.BaselineState.Closed)
          || (File.Exists(DataSourceName) && new FileInfo(DataSourceName).IsReadOnly);
      }
    }

    /// <summary>
    /// A missing file is not an error: the document simply stays empty.
    /// </summary>
    public DataSource(string sourceOfData) {
      Data = new XmlDocument();
      DataSourceName = String.Copy(sourceOfData);
      DataChanged = false;
      ReadDataFromSource();
    }

    public DataSource() {
      Data = new XmlDocument();
      DataSourceName = null;
      DataChanged = false;
    }

    /// <summary>
    /// With Model Plant and Title A&amp;B the root becomes &lt;PlantDB TITLE='A&amp;amp;B'
    /// MODEL='Plant' ID='1,Plant' LASTID='1'&gt;; with a null Model only the path is set and the
    /// document is left as it was.
    /// </summary>
    public void InitNewDataSource(string SourceName, string Model, string Title) {
      string DBTag = null;

      DataSourceName = String.Copy(SourceName);
      if (Model != null) {
        ModelName = String.Copy(Model);
        DBTag = Model + "DB";
        Data.LoadXml(
             "<" + DBTag + " TITLE='" + System.Security.SecurityElement.Escape(Title) + "' MODEL='" + ModelName +
              "' ID='1" + ',' + ModelName + "' LASTID='1'>\n" + "</" + DBTag + ">");
      }
    }

    public void ReadDataFromSource() {
      if (DataSourceName != null && File.Exists(DataSourceName)) {
        Data.XmlResolver = null;
        Data.Load(DataSourceName);
        LastWrite = File.GetLastWriteTime(DataSourceName);
        if (Data.DocumentElement.Attributes["MODEL"] != null) {
          ModelName = Data.DocumentElement.Attributes["MODEL"].Value;
        }
      }
    }

    public void WriteDataToDisk() {
      if (DataSourceName != null) {
        lock (this) { // the file watcher waits for the new time
          Data.Save(DataSourceName);
          LastWrite = File.GetLastWriteTime(DataSourceName);
        }
        DataChanged = false;
      }
    }

    /// <summary>
    /// When the file no longer exists the document is not read again, yet it is still marked
    /// unchanged.
    /// </summary>
    public void ReloadData() {
      ReadDataFromSource();
      DataChanged = false;
    }

    /// <summary>
    /// Recursion prepends each ancestor's name until a node has no parent; for an ITEM element
    /// under the root PlantDB, GetNodePath gives #document/PlantDB/ITEM/, the trailing slash coming
    /// from the empty start.
    /// </summary>
    public string BuildPath(XmlNode Item, string Path) {
      string NewPath = Item.Name + "/" + Path;
      if (Item.ParentNode != null) return (BuildPath(Item.ParentNode, NewPath));
      else return (NewPath);
    }

    public string GetNodePath(XmlNode Item) {
      string Path = "";
      return BuildPath(Item, Path);
    }

    public static string GetAttrValue(XmlNode Node,string AttrName) {
      XmlAttribute At = null;
      
      // Null for a null node, for nodes without an attribute collection such as text, and for a
      // missing attribute.
      if(Node==null)return null;
      if (Node.Attributes != null) {
        At = Node.Attributes[AttrName];
        if (At != null)return (At.Value);
      }
      return null;
    }

    public XmlNode GetNodeById(string ID) {
      XmlNode fNode = null;
      string Query = null;

      if (Data == null) return null;
      Query = "//*[@" + "ID" + "='" + ID + "']";
      fNode = Data.DocumentElement.SelectSingleNode(Query);
      return (fNode);
    }

    public XmlNode GetNodeByName(string Name) {
      XmlNode fNode = null;
      string Query = null;

      if (Data == null) return null;
      // A path starting with // searches from the document root, so the root element itself can be
      // the match.
      Query = "//" + Name;
      fNode = Data.DocumentElement.SelectSingleNode(Query);
      return (fNode);
    }

    public UInt32 GetLastID() {
      string Last = null;
      // uint.MaxValue is returned when there is no root or no LASTID; a value that isn't an
      // unsigned number makes TryParse set 0, so 42 gives 42 but abc or -1 give 0.
      uint L = 0xFFFFFFFF;

      if (Data == null || Data.DocumentElement==null) return L;
      Last = GetAttrValue(Data.DocumentElement, "LASTID");
      if (Last != null) {
        uint.TryParse(Last, out L);
      }
      return (L);
    }
  }
}
