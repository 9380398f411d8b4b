/*
 * Turns XML tool and renderer definitions into objects the program can run. Tool reads a tool's
 * name, icon and ACTION children into Action objects and loads an assembly when PATH ends in DLL;
 * CreateInstance then creates a class from that assembly or, with no assembly, an ExternalTool
 * over the same definition. ExternalTool keeps one RunExec per named child: InitializeAction fills
 * its ARG parameters through the context's wizard, and PerformAction starts the program with those
 * values and waits for it. RendererHandler loads renderers and their modes, and
 * DocumentTransactions collects node change events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;

using Parameters;
using ToolInterfaces;
using LogManager;

namespace DataToolBox {
  /// <summary>
  /// Collects the ARG children of one action definition as parameters: CommandLineArgs keeps their
  /// names in document order, ArgsValues maps each name to its parameter. A null definition leaves
  /// both fields null, and two ARGs with the same name make Hashtable.Add throw.
  /// </summary>
  public class RunExec {
    public ArrayList CommandLineArgs;
    public Hashtable ArgsValues;

    public RunExec(XmlNode ActionDef) {
      IParameter P = null;

      if (ActionDef == null) return;
      CommandLineArgs = new ArrayList();
      ArgsValues = new Hashtable();
      foreach (XmlNode C in ActionDef.ChildNodes) {
        if (C.Name == "ARG") {
          P = ParametersManager.BuildParameter(C);
          CommandLineArgs.Add(P.Name);
          ArgsValues.Add(P.Name, P);
        }
      }

    }

  }

  public class ExternalTool : ITool {
    public ExternalTool(XmlNode ToolDef) {
      IEnumerator RunDef = null;
      XmlNode RunNode = null;
      RunExec R = null;

      // CLASS holds the program that PerformAction starts.
      ToolPath = DataSource.GetAttrValue(ToolDef, "CLASS");
      Commands = new Hashtable();
      RunDef = ToolDef.ChildNodes.GetEnumerator();
      while (RunDef.MoveNext()) {
        RunNode = (XmlNode)RunDef.Current;
        R = new RunExec(RunNode);
        // Every child gets a RunExec, but only those with a NAME are kept; a later child with the
        // same NAME replaces an earlier one.
        if (DataSource.GetAttrValue(RunNode, "NAME") != null) Commands[DataSource.GetAttrValue(RunNode, "NAME")] = R;
      }
    }

    // The ARG values of the action are asked through the wizard
    public virtual InitResult InitializeAction(IProcessContext Context) {
      RunExec R = (RunExec)Commands[Context.ActionToPerform];
      IParameter[] Args = null;

      // Abort for an unknown action and Continue at once when it has no ARGs; otherwise
      // GetUserConfig is called on the parameters before the wizard, SetUserConfig only after OK,
      // and any other answer gives Stop.
      if (R == null) return InitResult.Abort;
      if (R.CommandLineArgs.Count == 0) return InitResult.Continue;
      Args = new IParameter[R.CommandLineArgs.Count];
      for (int i = 0; i < Args.Length; i++) Args[i] = (IParameter)R.ArgsValues[R.CommandLineArgs[i]];
      Context.GetUserConfig(Args);
      if (Context.RunWizard(Context.ProcessTitle, Args) != DialogResult.OK) return InitResult.Stop;
      Context.SetUserConfig(Args);
      return InitResult.Continue;
    }

    // The program runs with the ARG values as its command line; its exit code gives the result
    public virtual ExecutionResult PerformAction(IProcessContext Context) {
      RunExec R = (RunExec)Commands[Context.ActionToPerform];
      System.Diagnostics.Process P = null;
      string Line = "";

      // Each value is wrapped in double quotes and joined with single spaces in ARG order, so
      // values in.txt and 5 give "in.txt" "5".
      foreach (string a in R.CommandLineArgs) {
        Line += (Line == "" ? "" : " ") + "\"" + ((IParameter)R.ArgsValues[a]).Value + "\"";
      }
      Context.Log.WriteInfo("Running " + ToolPath + " " + Line);
      // Without the shell, ToolPath is started directly as a program.
      P = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ToolPath, Line) { UseShellExecute = false });
      // a stopped action ends its program
      Context.BeforeCancel = delegate { if (!P.HasExited) P.Kill(); };
      // The calling thread blocks until the program ends; exit code 0 gives Successfull and any
      // other gives Failed.
      P.WaitForExit();
      Context.Log.WriteInfo("Exit code is " + P.ExitCode.ToString());
      return (P.ExitCode == 0) ? ExecutionResult.Successfull : ExecutionResult.Failed;
    }

    /// <summary>
    /// The data and configuration members of ITool do nothing for an external program.
    /// </summary>
    public virtual string[] Init(IWorkspace wrk, ILogbookWriter log) {
      return null;
    }

    public virtual void BuildDataPacket(DataPacket pkt, DataObject o) {
    }

    public virtual void FillDataObject(DataObject obj, DataPacket Dp) {
    }

    public string ToolPath;
    public Hashtable Commands;
    public virtual IProcessContext RunAfter {
      get {
        return null;
      }
    }

    public  virtual Parameters.IParameter[] GetConfigSet() {
      return null;
    }
  }

  public class Action {
    public string Name;
    public string Description;
    public string Group;
    public Image Icon;
    public bool   TriggerOnly;
    public bool   CanRunBackground;
    public bool   IsCancelable;
    public bool   IsSuspensible;
    public bool   ShowProgressWindow;
    public bool   MultiSelectAllowed;
    public bool   IsReentrant;
    public bool   IsPermanent;
    public bool   ReadOnly;
    public ArrayList GlobalIncompatibilities;
    public ArrayList LocalIncompatibilities;
    public Tool Owner;

    // an action built by the program itself; its fields are set by its creator
    public Action(Tool t) : this(t, null) {
    }

    /// <summary>
    /// A null definition leaves Name, Description and Group null and every switch at its default.
    /// </summary>
    public Action(Tool t, XmlNode ActionDef) {
      string[] Pars;
      string[] Opt;
      string[] L;
      string   Option=null;
      string   Incomp=null;

      Owner = t;
      Name = DataSource.GetAttrValue(ActionDef, "NAME");
      Description = DataSource.GetAttrValue(ActionDef, "DESC");
      Group = DataSource.GetAttrValue(ActionDef, "GROUP");
      Icon = null;
      Option = DataSource.GetAttrValue(ActionDef, "OPTIONS");
      Incomp = DataSource.GetAttrValue(ActionDef, "INCOMPATIBILITIES");
      TriggerOnly = false;
      // Background running and the progress window default to on, the other switches to off;
      // IsPermanent is not set here and so starts false.
      CanRunBackground = true;
      ShowProgressWindow=true;
      IsCancelable=false;
      IsSuspensible=false;
      MultiSelectAllowed=false;
      IsReentrant=false;
      ReadOnly=false;
      GlobalIncompatibilities = new ArrayList();
      LocalIncompatibilities = new ArrayList();

      // OPTIONS is a comma list of KEY=VALUE pairs compared without case, where only YES switches
      // a flag on: TRIGGER=yes,BACKGROUND=no sets TriggerOnly and clears CanRunBackground. Pairs
      // without exactly one '=' and unknown keys are skipped, and spaces are not trimmed, so '
      // BACKGROUND=yes' matches nothing.
      if (Option != null) {
        Opt = Option.Split(',');
        foreach (string o in Opt) {
          Pars = o.Split('=');
          if (Pars.Length == 2) {
            if (Pars[0].ToUpper() == "TRIGGER") {
              TriggerOnly = Pars[1].ToUpper() == "YES";
            }
            if (Pars[0].ToUpper() == "BACKGROUND") {
              CanRunBackground = Pars[1].ToUpper() == "YES";
            }
            if (Pars[0].ToUpper() == "SHOWDETAILS") {
              ShowProgressWindow=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "CANCELABLE") {
              IsCancelable=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "SUSPENSIBLE") {
              IsSuspensible=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "MULTISELECT") {
              MultiSelectAllowed=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "REENTRANT") {
              IsReentrant=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "READONLY") {
              ReadOnly=Pars[1].ToUpper()=="YES";
            }
            if (Pars[0].ToUpper() == "PERMANENT") {
              IsPermanent=Pars[1].ToUpper()=="YES";
            }
          }
        }
      }
      // Names marked (*) lose their last three characters and go to the global list, the rest to
      // the local one; Edit,Build(*) gives local Edit and global Build.
      if(Incomp!=null){
        L=Incomp.Split(',');
        foreach(string s in L) {
          if(s.Contains("(*)")){ // Global Incompatibility => extend the list
            GlobalIncompatibilities.Add(s.Substring(0,s.Length-3));
          }
          else {
            LocalIncompatibilities.Add(s);
          }
        }
      }
      string ICON = DataSource.GetAttrValue(ActionDef, "ICON");
      if (ICON != null) {
        string IconPath = DataSource.GetAttrValue(ActionDef, "ICON");
        // The icon path goes through WorkspaceDef.RelativeToAbsolutePath first; a file that isn't
        // there leaves Icon null.
        string Path = WorkspaceDef.RelativeToAbsolutePath(IconPath);
        if (File.Exists(Path)) {
          Icon = Image.FromFile(Path);          
        }
      }
    }
  }

  public class Tool:BaseWorkspaceElement,IDisposable {

    Assembly Asm;
    XmlNode  myDef;
    /// <summary>
    /// Tools read from XML keep this value, so CreateInstance then looks for a type whose simple
    /// name is Tool.
    /// </summary>
    string   ClassName = "Tool";

    public Hashtable Actions;
    public string Name;
    public string Label;
    public string Description;
    public Image Icon;

    public string ContentDescription {
      get { return Description; }
      set { Description = value; }
    }

    // a tool of the program itself: its class of that name in this assembly
    public Tool(string ToolClass) {
      // With Asm set, CreateInstance never falls back to ExternalTool here, and myDef stays null.
      Asm = Assembly.GetExecutingAssembly();
      ClassName = ToolClass;
      Actions = new Hashtable();
    }

    public void AddAction(Action Act) {
      // Hashtable.Add throws when the name is already present or null.
      Actions.Add(Act.Name, Act);
    }

    public Tool(XmlNode ToolDef) {
      IEnumerator ActionDefs = null;
      string Path = null;
      string ST = null;
      XmlNode ActNode = null;
      Action Ac = null;

      Name = DataSource.GetAttrValue(ToolDef, "NAME");
      Label = DataSource.GetAttrValue(ToolDef, "LABEL");
      Description = DataSource.GetAttrValue(ToolDef, "DESC");
      Icon = null;
      Asm = null;
      myDef = ToolDef;
      ST = WorkspaceDef.RelativeToAbsolutePath(DataSource.GetAttrValue(ToolDef, "ICON"));
      if (ST != null) Icon = Image.FromFile(ST);
      Path = WorkspaceDef.RelativeToAbsolutePath(DataSource.GetAttrValue(ToolDef, "PATH"));
      if (Path != null) {
        // The suffix test ignores case: tools/x.dll loads an assembly, while run.exe leaves Asm
        // null, so the tool runs as an external program.
        if (Regex.IsMatch(Path.ToUpper(), "DLL$")) {
          Asm = Assembly.LoadFrom(Path);
        }
        else Asm = null;
      }
      Actions = new Hashtable();
      ActionDefs = ToolDef.ChildNodes.GetEnumerator();
      while (ActionDefs.MoveNext()) {
        ActNode = (XmlNode)ActionDefs.Current;
        // Only ACTION children become actions, and a repeated action name makes Add throw.
        if (ActNode.Name == "ACTION") {
          Ac = new Action(this, ActNode);
          Actions.Add(Ac.Name, Ac);
        }
      }
    }

    private void ReleaseResources() {
    }

    public ITool CreateInstance() {
      Type[] Plugins;
      ITool o = null;

      if (Asm == null) {
        return (new ExternalTool(myDef));
      }
      // The first type whose simple name equals ClassName is created; null when none matches, and
      // the cast throws if that type isn't an ITool.
      Plugins = Asm.GetTypes();
      foreach (Type C in Plugins) {
        if (C.Name == ClassName) {
          o = (ITool)Asm.CreateInstance(C.FullName);
          return(o);
        }
      }
      return(null);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        ReleaseResources();
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  public class RendererMode {
    public string Name;
    public string Description;
    public Image Icon;

    public RendererMode() {
      Name = null;
      Description = null;
      Icon = null;
    }
  }

  public class RendererHandler:BaseWorkspaceElement {

    Assembly myDLL;
    Type     RendererClass;
    public string Name;
    public string Label;
    public string Description;
    public Image Icon;
    public ArrayList Modes;

    public string ContentDescription {
      get { return Description; }
      set { Description = value; }
    }

    void GetRenderer() {
      // The first type named Renderer is kept; with none, RendererClass stays null and
      // CreateInstance returns null.
      Type[] Cl=myDLL.GetTypes();

      foreach (Type cls in Cl) {
        if (cls.Name == "Renderer") {
          RendererClass = cls;
          return;
        }
      }
    }

    public RendererHandler(XmlNode Def) {
      // Def describes all the renderers available from this DLL
      string   IconPath=null;
      RendererMode Mode;
      XmlNode    Rendr;
      IEnumerator Modelist;
      string   Path=null;

      Rendr = null;
      Modelist = null;
      Mode = null;
      RendererClass = null;
      myDLL = null;
      IconPath = null;
      Modes = new ArrayList();
      Path = DataSource.GetAttrValue(Def, "PATH");
      Name = DataSource.GetAttrValue(Def, "NAME");
      Label = DataSource.GetAttrValue(Def, "LABEL");
      Description = DataSource.GetAttrValue(Def, "DESC");
      IconPath = DataSource.GetAttrValue(Def, "ICON");
      // PATH and ICON are used as given, unlike in Tool; when the file is missing, no assembly,
      // icon or modes are loaded.
      if (File.Exists(Path)) {
        myDLL = Assembly.LoadFrom(Path);
        if (myDLL != null) {
          GetRenderer();
          if(IconPath!=null)this.Icon = Image.FromFile(IconPath);
        }
      }
      if (Def.HasChildNodes && myDLL!=null) {
        Modelist = Def.ChildNodes.GetEnumerator();
        // Every child node, whatever its name, becomes a mode, and a mode icon is loaded only when
        // its ICON attribute is present.
        while (Modelist.MoveNext()) {
          Rendr = (XmlNode)Modelist.Current;
          Mode = new RendererMode();
          Mode.Name = DataSource.GetAttrValue(Rendr, "NAME");
          Mode.Description = DataSource.GetAttrValue(Rendr, "DESC");
          IconPath = DataSource.GetAttrValue(Rendr, "ICON");
          if (IconPath != null) Mode.Icon = Image.FromFile(IconPath);
          Modes.Add(Mode);
        }
      }
    }

    public RendererHandler() {
      RendererClass = null;
      myDLL = null;
      Icon = null;
      Modes = new ArrayList();
      Name = null;
      Description = null;
    }

    public RendererInterfaces.IRenderer CreateInstance() {
      if (RendererClass != null) {
        return ((RendererInterfaces.IRenderer)myDLL.CreateInstance(RendererClass.FullName));
      }
      else return (null);
    }

    /// <summary>
    /// Points the handler at the type of the given simple name in a; when none matches, the
    /// previous assembly and class stay.
    /// </summary>
    public void SetClass(Assembly a, string Name) {
      Type[] TheRenderers = a.GetTypes();
      foreach (Type cls in TheRenderers) {
        if (cls.Name == Name) {
          myDLL = a;
          RendererClass = cls;
          break;
        }
      }
    }
  }

  /// <summary>
  /// Holds a renderer together with a mode name and an options string.
  /// </summary>
  public class RenderSettings {
    public RendererHandler Renderer;
    public string Mode;
    public string Options;
 
    public RenderSettings() {
      Renderer = null;
      Mode = null;
      Options = null;
    }
  }

  public class TransactionErrorArgs {
    public string Text;
    public TransactionErrorArgs(string t) {
      Text = t;
    }
    public TransactionErrorArgs() {

    }
  }

  public class TransactionInfo {
    public string Type;
    public string NodeName;
    public string OldValue;
    public string NewValue;
    public string NodeID;
    public string NodePath;
  }

  /// <summary>
  /// Gathers the node change events of one document in the order AddTransaction receives them.
  /// </summary>
  class DocumentTransactions {
    public XmlDocument Doc;
    public XmlNodeChangedEventArgs[] List;

    public DocumentTransactions(XmlDocument d) {
      Doc = d;
      List = new XmlNodeChangedEventArgs[0] ;
    }

    public void AddTransaction(XmlNodeChangedEventArgs e) {
      // Each add copies the array into one a single slot longer and puts the event last.
      Array.Resize(ref List, List.Length + 1);
      List[List.Length - 1] = e;
    }
  }
}
