using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Xml;
using DataToolBox;
using LogManager;
using Parameters;
using ToolInterfaces;
using Xunit;

// The FOLDER and ITEM field types, loaded from the Types folder of the test workspace TypeHandlers
// (the build copies them there) and built from the model's attributes as the item editor builds them.
[Collection("WinForms")]
public class TypeHandlersTests
{
	readonly GeneralManager gm;
	readonly DataManager lib;
	readonly Shown shown = new Shown();

	// the workspace's window, as far as the ITEM field uses it
	class Shown : RealProxy
	{
		public XmlNode Item;
		public Shown() : base(typeof(IWorkspace)) { }
		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			if (call.MethodName == "ShowItem")
				Item = (XmlNode)call.Args[0];
			return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
		}
	}

	public TypeHandlersTests()
	{
		string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TypeHandlers");
		TestHelp.ShipSchemasAndQuietLog();
		// as the program starts a workspace
		var ws = new WorkspaceDef(dir);
		gm = new GeneralManager((IWorkspace)shown.GetTransparentProxy(), WorkspaceDef.SystemLogbook);
		gm.LoadDataModels(ws.ModelsPath);
		gm.LoadProject(ws.ProjectDataPath);
		WorkspaceDef.DataManager = gm;
		WorkspaceDef.Workspace = gm.Container;
		ParametersManager.LoadExternalTypes(ws.TypesPath);
		lib = (DataManager)gm.GetModel("LIB");
	}

	IParameter Field(string name)
	{
		IParameter p = ParametersManager.BuildParameter(lib.GetAttributeDef("BOOK", name));
		p.RestoreValueFromItem(gm.GetNodeById("3,LIB"));
		return p;
	}

	static T Find<T>(Control c, string name) where T : Control
	{
		return (T)c.Controls.Find(name, true)[0];
	}

	// clicks the field's browse button; the modal dialog runs its own message loop, where a timer
	// of this thread acts on it once shown (a failure is thrown here, after the dialog closed)
	static void Browse(IParameter p, string dialog, Action<Form> act)
	{
		Exception failed = null;
		var t = new System.Windows.Forms.Timer { Interval = 100 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == dialog);
			if (f == null)
				return;
			t.Stop();
			try { act(f); }
			catch (Exception ex) { failed = ex; }
			finally { if (f.Visible) f.Close(); }
		};
		t.Start();
		Button(p, 0).PerformClick();
		t.Stop();
		if (failed != null)
			throw failed;
	}

	static Button Button(IParameter p, int i)
	{
		return p.FormControl.Controls.OfType<Button>().ElementAt(i);
	}

	[Fact]
	public void Folder_ShowsTheFullPath_TakesTheChosenFolder_AndCreatesOneThere()
	{
		IParameter p = Field("PLACE");
		Assert.Equal("FolderTypeHandler.Parameter", p.GetType().FullName);
		Assert.Equal(@"\\Library\Shelf", p.FormControl.Controls[0].Text);

		Browse(p, "FolderSelectDialog", f =>
		{
			TreeView tree = Find<TreeView>(f, "tree");
			Assert.Equal("Shelf", tree.SelectedNode.Text);
			Assert.Equal(new[] { "Shelf", "Attic" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
			Find<Button>(f, "btnNew").PerformClick();
			Find<Button>(f, "btnOK").PerformClick();
		});

		XmlNode created = gm.GetNodeById("7,LIB");
		Assert.Equal("2,LIB", created.ParentNode.Attributes["ID"].Value);
		Assert.Equal("7,LIB", p.Value);
		Assert.Equal(@"\\Library\Shelf\New folder", p.FormControl.Controls[0].Text);
		XmlElement book = new XmlDocument().CreateElement("BOOK");
		p.SaveValueInItem(book);
		Assert.Equal("7,LIB", book.GetAttribute("PLACE"));
	}

	[Fact]
	public void Folder_ListCellText_IsEmptyForAnEmptyValue()
	{
		IParameter p = Field("PLACE");
		Assert.Equal(@"\\Library\Attic", p.TextHandler("6,LIB"));
		Assert.Equal("", p.TextHandler(""));
	}

	[Fact]
	public void Item_ListsTheChosenItems_AddRemoveOpen_AndRemembersRecentChoices()
	{
		IParameter p = Field("WRITERS");
		Assert.Equal("ItemTypeHandler.Parameter", p.GetType().FullName);
		// on a shown form, as in the item editor: Mono's list selects items only there
		using var form = new Form();
		form.Controls.Add(p.FormControl);
		form.Show();
		ListView lst = p.FormControl.Controls.OfType<ListView>().Single();
		Assert.Equal(@"\\Library\Shelf\Ada", lst.Items[0].Text);
		// with several items allowed and none selected, there is no item to open
		Assert.False(Button(p, 2).Enabled);

		Browse(p, "ItemSelectDialog", f =>
		{
			// the default filter shows the authors only
			TreeNode shelf = Find<TreeView>(f, "tree").Nodes[0].Nodes[0];
			Assert.Equal(new[] { "Ada", "Jane" }, shelf.Nodes.Cast<TreeNode>().Select(n => n.Text));
			shelf.Nodes[1].Checked = true;
			Find<Button>(f, "btnOK").PerformClick();
		});
		Assert.Equal("4,LIB;5,LIB", p.Value);
		Assert.Equal(new[] { "AUTHOR", "AUTHOR" }, lst.Items.Cast<ListViewItem>().Select(i => i.ImageKey));
		Assert.Same(lib.Icons, lst.SmallImageList);
		Assert.Equal("5,LIB", p.UserSettings.GetType().GetField("myRecentList").GetValue(p.UserSettings));

		Assert.False(Button(p, 2).Enabled);
		lst.Items[0].Selected = true;
		Button(p, 1).PerformClick();
		Assert.Equal("5,LIB", p.Value);
		lst.Items[0].Selected = true;
		Button(p, 2).PerformClick();
		Assert.Same(gm.GetNodeById("5,LIB"), shown.Item);
		// the last item removed, there is nothing left to open or remove
		Button(p, 1).PerformClick();
		Assert.Empty(lst.Items);
		Assert.False(Button(p, 1).Enabled || Button(p, 2).Enabled);
	}

	[Fact]
	public void Item_RecentChoicesOfTheUserSettings_ComeBackInTheDialog_WithoutTheUnknownOnes()
	{
		IParameter first = Field("WRITERS");
		object prefs = first.UserSettings;
		prefs.GetType().GetField("myRecentList").SetValue(prefs, "99,LIB;5,LIB");
		IParameter p = Field("WRITERS");
		p.UserSettings = prefs;

		Browse(p, "ItemSelectDialog", f =>
		{
			ListBox recent = Find<ListBox>(f, "lstRecent");
			Assert.Equal(new[] { @"\\Library\Shelf\Jane" }, recent.Items.Cast<string>());
			recent.SelectedIndex = 0;
			typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(recent, new object[] { EventArgs.Empty });
		});
		Assert.Equal("4,LIB;5,LIB", p.Value);
		Assert.Equal("5,LIB", prefs.GetType().GetField("myRecentList").GetValue(prefs));
	}
}
