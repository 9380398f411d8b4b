/*
 * Each test gets a fresh main window on its own copy of the Example workspace. The constructor
 * copies the folder, sets the .xws root's ID to the copy's folder name and places the schemas
 * beside the test host before Startup builds and shows the window. Open builds the multi-view
 * explorer and records the layout file its private serializer writes, so Dispose can delete it
 * together with the copy and its profile. The helpers drive controls by calling Control's
 * protected On* methods through reflection, then pump messages with Application.DoEvents so the
 * handlers run before the asserts.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Crom.Controls.Docking;
using DataFrontEnd;
using DataToolBox;
using Xunit;

// The multi-view explorer of the example's AUTHORS model (its MULTIVIEW: a list, details docked below),
// opened through Form1.CreateExplorer on a copy of the example workspace.
[Collection("WinForms")]
public class MultiViewTests : IDisposable
{
	static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
	/// <summary>
	/// flags for the private instance members read by reflection: Form1's Manager and
	/// UserSelection, DBExplorerMV's serializer and Control's protected On* methods.
	/// </summary>
	const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// the Guid in "N" format keeps each test's folder apart; its file name also becomes the
	/// workspace ID and the name of the profile deleted in Dispose.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "mv" + Guid.NewGuid().ToString("N"));
	readonly Form1 main;
	/// <summary>
	/// stays null when a test opens no explorer, and Dispose then deletes no layout.
	/// </summary>
	string layoutFile;

	/// <summary>
	/// runs once, before the first test of this class, and uses a temp folder of its own, not the
	/// one MainWindowTest uses.
	/// </summary>
	static MultiViewTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "frontend-tests"));
	}

	public MultiViewTests()
	{
		Copy(Path.Combine(Bin, "Example"), dir);
		XmlDocument x = new XmlDocument();
		x.Load(Path.Combine(dir, "Example.xws"));
		// an ID per copy makes each copy a distinct workspace, so each test's profile file is
		// named after its folder and can be deleted alone.
		x.DocumentElement.SetAttribute("ID", Path.GetFileName(dir));
		x.Save(Path.Combine(dir, "Example.xws"));
		// a schema already beside the host is kept, because File.Copy without overwrite throws
		// when the target exists.
		foreach (string xsd in Directory.GetFiles(Bin, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(xsd))))
				File.Copy(xsd, Path.Combine(Application.StartupPath, Path.GetFileName(xsd)));
		// the workspace folder is passed as the only startup argument.
		main = Startup.CreateMainForm(new[] { dir });
		main.Show();
		Application.DoEvents();
	}

	public void Dispose()
	{
		// every data source of every data manager is marked unchanged before the window is closed.
		foreach (DataSource ds in Manager.DataManagers.Cast<DataManager>().SelectMany(m => m.Databases.Cast<DataSource>()))
			ds.DataChanged = false;
		main.Close();
		Directory.Delete(dir, true);
		File.Delete(Path.Combine(UserProfile.ProfilesPath, Path.GetFileName(dir) + ".profile"));
		if (layoutFile != null)
			File.Delete(layoutFile);
	}

	/// <summary>
	/// recursive copy; the target is new, so File.Copy finds no file in the way.
	/// </summary>
	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	/// <summary>
	/// read from Form1's private field on each use, so it always reflects the running window.
	/// </summary>
	GeneralManager Manager { get { return (GeneralManager)typeof(Form1).GetField("Manager", Any).GetValue(main); } }

	XmlNode Node(string id) { return Manager.GetNodeById(id); }

	DBExplorerMV Open()
	{
		// the explorer is built on the database holding node "3,AUTHORS".
		DBExplorer ex = main.CreateExplorer(Manager.GetDatabase(Node("3,AUTHORS")), null);
		ex.Show();
		Application.DoEvents();
		// the layout path is kept for Dispose even when the test never closes the explorer.
		layoutFile = ((DockStateSerializer)typeof(DBExplorerMV).GetField("serializer", Any).GetValue(ex)).SavePath;
		// fails the test unless the definition yields the multi-view explorer.
		return Assert.IsType<DBExplorerMV>(ex);
	}

	// the views docked in the explorer and those floating in windows of the main window
	RendererContainerForm[] Views(DBExplorerMV ex)
	{
		// undocked views live in windows owned by the main window, so both trees are searched;
		// sorting by caption keeps "Authors" at index 0 and "Details" at index 1.
		return MainWindowTest.All(ex).Concat(main.OwnedForms.SelectMany(MainWindowTest.All)).OfType<RendererContainerForm>().OrderBy(v => v.Text).ToArray();
	}

	static void Raise(Control c, string name, EventArgs e)
	{
		// the method is found by name on Control, e.g. "OnMouseUp", and run on c with the given
		// event args.
		typeof(Control).GetMethod(name, Any).Invoke(c, new object[] { e });
		Application.DoEvents();
	}

	// the caption bar of a docked view: right click for the explorer's menu, left click on its close box
	static Control Caption(RendererContainerForm v)
	{
		// the view's parent holds exactly two controls, the view and its caption bar; Single
		// throws on any other count.
		return v.Parent.Controls.Cast<Control>().Single(c => c != v);
	}

	static void ViewMenu(DBExplorerMV ex, RendererContainerForm v, string entry)
	{
		// a right button release at (5, 5) on the caption opens the explorer's context menu for
		// that view.
		Raise(Caption(v), "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
		// the entry must match the text exactly and occur once.
		ex.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == entry).PerformClick();
		ex.ContextMenuStrip.Close();
		Application.DoEvents();
	}

	/// <summary>
	/// the first ExListView in the depth-first order of All.
	/// </summary>
	static ExListView List(RendererContainerForm v) { return MainWindowTest.All(v).OfType<ExListView>().First(); }

	static void Select(ExListView list, string text)
	{
		// the first item with that text is selected; DoEvents then lets the selection handlers
		// run.
		list.Items.Cast<ListViewItem>().First(i => i.Text == text).Selected = true;
		Application.DoEvents();
	}

	[Fact]
	public void Open_DocksTheViewsOfTheDefinitionOnTheCurrentFolder_BrowsingAndSelectingInOneReachTheOthers()
	{
		DBExplorerMV ex = Open();
		RendererContainerForm[] v = Views(ex);
		Assert.Equal(new[] { "Authors", "Details" }, v.Select(f => f.Text));
		Assert.Equal(DockStyle.Fill, v[0].Parent.Dock);
		Assert.Equal(DockStyle.Bottom, v[1].Parent.Dock);
		// the docked details view is expected to be 150 pixels high.
		Assert.Equal(150, v[1].Height);
		XmlNode root = Node("1,AUTHORS"), writers = Node("2,AUTHORS");
		Assert.All(v, f => Assert.Same(root, f.Renderer.ParentItem));

		// a double click on a folder of the list opens it in the explorer, its tree and the details
		Select(List(v[0]), "Writers");
		// double-clicks "Writers", the item just selected.
		Raise(List(v[0]), "OnDoubleClick", EventArgs.Empty);
		Assert.Same(writers, ex.RootItem);
		Assert.Same(writers, v[1].Renderer.ParentItem);
		Assert.Equal(new[] { "Ada Lovelace", "Jane Doe", "Living authors" }, List(v[0]).Items.Cast<ListViewItem>().Select(i => i.Text));

		// an item picked in the list, then a column picked in the details, is the selection of the main window
		Select(List(v[0]), "Ada Lovelace");
		ArrayList sel = (ArrayList)typeof(Form1).GetField("UserSelection", Any).GetValue(main);
		// "Ada Lovelace" is node "3,AUTHORS".
		Assert.Same(Node("3,AUTHORS"), sel.Cast<XmlNode>().Single());
		// a click on column 2 of the details view makes node "4,AUTHORS" the main window's
		// selection.
		typeof(ListView).GetMethod("OnColumnClick", Any).Invoke(List(v[1]), new object[] { new ColumnClickEventArgs(2) });
		sel = (ArrayList)typeof(Form1).GetField("UserSelection", Any).GetValue(main);
		Assert.Same(Node("4,AUTHORS"), sel.Cast<XmlNode>().Single());
	}

	[Fact]
	public void ShowItem_OpensTheExplorerOnTheItemsFolder_WithTheViewsOfTheSource()
	{
		// as the search form's double click or an ITEM field's open button, no layout saved yet
		main.ShowItem(Node("3,AUTHORS"));
		Application.DoEvents();
		DBExplorerMV ex = main.MdiChildren.OfType<DBExplorerMV>().Single();
		layoutFile = ((DockStateSerializer)typeof(DBExplorerMV).GetField("serializer", Any).GetValue(ex)).SavePath;
		RendererContainerForm[] v = Views(ex);
		Assert.Equal(new[] { "Authors", "Details" }, v.Select(f => f.Text));
		// "3,AUTHORS" sits in "Writers", so both views show node "2,AUTHORS".
		Assert.All(v, f => Assert.Same(Node("2,AUTHORS"), f.Renderer.ParentItem));
		Assert.Equal(new[] { "Ada Lovelace", "Jane Doe", "Living authors" }, List(v[0]).Items.Cast<ListViewItem>().Select(i => i.Text));
	}

	[Fact]
	public void RightClickOnAView_UndocksAndDocksIt_AndItsCloseBoxClosesIt()
	{
		DBExplorerMV ex = Open();
		RendererContainerForm details = Views(ex)[1];

		ViewMenu(ex, details, "Undock form");
		Assert.IsNotType<Form1>(details.TopLevelControl);
		Assert.True(details.Visible);
		ViewMenu(ex, details, "Dock form");
		Assert.Same(main, details.TopLevelControl);
		Assert.Equal(DockStyle.Fill, details.Parent.Dock);

		Control caption = Caption(details);
		// a left button release 9 pixels in from the caption's right edge and 9 from its top hits
		// the close box.
		Raise(caption, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, caption.Width - 9, 9, 0));
		Assert.True(details.IsDisposed);
		Assert.Equal(new[] { "Authors" }, Views(ex).Select(f => f.Text));
	}

	[Fact]
	public void Layout_IsSavedOnClosingAndRestoredOnReopening_WithAViewAddedFromTheRendererBar()
	{
		DBExplorerMV ex = Open();
		RendererContainerForm[] v = Views(ex);
		ViewMenu(ex, v[1], "Undock form");
		// closes the Authors view, leaving only the floating Details view.
		Raise(Caption(v[0]), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, Caption(v[0]).Width - 9, 9, 0));
		// a view of another renderer mode, from the explorer's renderer bar
		MainWindowTest.All(ex).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownButton>())
			.SelectMany(d => d.DropDownItems.Cast<ToolStripItem>()).First(i => i.Name == "Vertical").PerformClick();
		Application.DoEvents();
		Assert.Equal(new[] { "Details", "Vertical view [Vertical]" }, Views(ex).Select(f => f.Text));
		// closing the explorer writes the layout file recorded by Open.
		ex.Close();
		Assert.True(File.Exists(layoutFile));

		ex = Open();
		v = Views(ex);
		Assert.Equal(2, v.Length);
		RendererContainerForm details = v.Single(f => f.Text == "Details"), added = v.Single(f => f != details);
		Assert.IsNotType<Form1>(details.TopLevelControl);
		Assert.IsType<VerticalRenderer>(added.Renderer);
		Assert.Equal("Vertical view [Vertical]", added.Text);
		// the added view is restored docked, while Details is restored floating.
		Assert.Same(main, added.TopLevelControl);
		ex.Close();

		// a saved view whose renderer is gone comes back as a form that says so
		Manager.Renderers.Remove("Vertical view");
		ex = Open();
		Assert.Contains("Renderer Vertical view is not available", Views(ex).Select(f => f.Text));
	}

	[Fact]
	public void PasteGoesIntoTheCurrentFolder_AndARefreshAddsNoViewOfItsOwn()
	{
		DBExplorerMV ex = Open();
		RendererContainerForm list = Views(ex)[0];
		Select(List(list), "Writers");
		Raise(List(list), "OnDoubleClick", EventArgs.Empty);
		Select(List(list), "Ada Lovelace");
		ToolStripItem[] buttons = MainWindowTest.All(ex).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).ToArray();
		buttons.Single(b => b.Name == "btnCopy").PerformClick();
		buttons.Single(b => b.Name == "btnPaste").PerformClick();
		// the copy of "Ada Lovelace" is pasted into "Writers", the folder now shown, giving three
		// AUTHOR elements there.
		Assert.Equal(3, Node("2,AUTHORS").SelectNodes("AUTHOR").Count);

		// the control counts are taken before the refresh, so any list or toolbar item the refresh
		// adds shows up as a difference.
		int lists = MainWindowTest.All(ex).OfType<ExListView>().Count(), items = buttons.Length;
		main.RefreshAll();
		Application.DoEvents();
		Assert.Equal(lists, MainWindowTest.All(ex).OfType<ExListView>().Count());
		Assert.Equal(items, MainWindowTest.All(ex).OfType<ToolStrip>().Sum(t => t.Items.Count));
	}
}
