using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using Parameters;
using ToolInterfaces;
using LogManager;

namespace DataToolBox {
  // The program's own tool of File > Import and File > Export (Tool("ImportExportTool")).
  // EXPORT writes the items of its packet under the root element of a file; IMPORT adds the
  // items under the root element of a file to the item of its packet.
  public class ImportExportTool : ITool {
    FileInput XmlFile;
    string FileName;
    ArrayList Imported;

    public ImportExportTool() {
      XmlFile = new FileInput();
      XmlFile.Name = "FILE";
      XmlFile.Filters = "XML files (*.xml)|*.xml|All Files (*.*)|*.*";
      XmlFile.DefaultExtension = "xml";
    }

    // The file is asked through the wizard; the items to import are read into the packet's
    // document now, before the process records the changes made to it
    public virtual InitResult InitializeAction(IProcessContext Context) {
      IParameter[] Args = new IParameter[] { XmlFile };
      XmlDocument Doc = null;
      XmlNode Parent = null;

      XmlFile.ForOutput = (Context.ActionToPerform == "EXPORT");
      XmlFile.Description = XmlFile.ForOutput ? "File to write" : "File to read";
      Context.GetUserConfig(Args);
      if (Context.RunWizard(Context.ProcessTitle, Args) != DialogResult.OK) return InitResult.Stop;
      Context.SetUserConfig(Args);
      FileName = XmlFile.Value;
      if (Context.ActionToPerform == "IMPORT") {
        Parent = (XmlNode)Context.DataContext.Items[0];
        Doc = new XmlDocument();
        Doc.Load(FileName);
        Imported = new ArrayList();
        foreach (XmlNode n in Doc.DocumentElement.ChildNodes) {
          if (n.NodeType == XmlNodeType.Element) Imported.Add(Parent.OwnerDocument.ImportNode(n, true));
        }
      }
      return InitResult.Continue;
    }

    public virtual ExecutionResult PerformAction(IProcessContext Context) {
      XmlDocument Doc = null;
      XmlNode Parent = null;

      if (Context.ActionToPerform == "EXPORT") {
        Doc = new XmlDocument();
        Doc.AppendChild(Doc.CreateElement("EXPORT"));
        foreach (XmlNode n in Context.DataContext.Items) {
          Doc.DocumentElement.AppendChild(Doc.ImportNode(n, true));
        }
        Doc.Save(FileName);
        Context.Log.WriteInfo(Context.DataContext.Items.Count.ToString() + " item(s) written to " + FileName);
      }
      else {
        Parent = (XmlNode)Context.DataContext.Items[0];
        foreach (XmlNode n in Imported) {
          Parent.AppendChild(n);
        }
        Context.Log.WriteInfo(Imported.Count.ToString() + " item(s) read from " + FileName);
      }
      return ExecutionResult.Successfull;
    }

    public virtual string[] Init(IWorkspace wrk, ILogbookWriter log) {
      return null;
    }

    public virtual void BuildDataPacket(DataPacket pkt, DataObject o) {
    }

    public virtual void FillDataObject(DataObject obj, DataPacket Dp) {
    }

    public virtual IProcessContext RunAfter {
      get { return null; }
    }

    public virtual IParameter[] GetConfigSet() {
      return null;
    }
  }
}
