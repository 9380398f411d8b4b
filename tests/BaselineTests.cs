/*
 * Drives the program's main form over a fresh copy of two example workspaces in the temp folder,
 * and checks baseline closing, starting, renaming and switching, the evolution colours and icons,
 * the baseline view and item history. Each test builds main through Open or by hand before acting,
 * and Dispose closes history windows, deactivates the baseline and deletes the copy. A modal
 * dialog blocks the click that opens it, so its answer is armed first with WhenShown. Protected
 * control events stand in for mouse input through reflection, and results are read from the
 * controls and from the .xbl and data files on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using Xunit;

// The Baselines menu, the baseline view and the item history, driven on a copy of the
// BaselineExample workspace (the library in baselines First, closed, and Second, open).
[Collection("WinForms")]
public class BaselineTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder; the "N" format
	/// gives 32 hex digits with no hyphens.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "bl" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Stays null until a form is built, which Dispose checks before it deactivates and disposes.
	/// </summary>
	Form1 main;

	public BaselineTests()
	{
		// the workspace beside the example whose models, tools and types it uses, as shipped
		string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		// Copies both trees with their paths relative to the output folder, e.g.
		// bin/BaselineExample/Project/Second.xbl becomes dir/BaselineExample/Project/Second.xbl.
		foreach (string ws in new[] { "Example", "BaselineExample" })
			foreach (string f in Directory.GetFiles(Path.Combine(bin, ws), "*", SearchOption.AllDirectories))
			{
				// The substring keeps the leading separator, which is why the trailing one was
				// trimmed from bin; without the trim, dir and the rest would run together.
				string to = dir + f.Substring(bin.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				// No overwrite is needed, since dir is new for every test.
				File.Copy(f, to);
			}
		// The two handler assemblies go into Example/Types under the names FOLDER.dll and
		// ITEM.dll; overwrite is on in case the copied tree already holds them.
		Directory.CreateDirectory(Path.Combine(dir, "Example", "Types"));
		File.Copy(Path.Combine(bin, "FolderTypeHandler.dll"), Path.Combine(dir, "Example", "Types", "FOLDER.dll"), true);
		File.Copy(Path.Combine(bin, "ItemTypeHandler.dll"), Path.Combine(dir, "Example", "Types", "ITEM.dll"), true);
		// profiles and recent workspaces of this test only
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "cfg"));
	}

	/// <summary>
	/// The order matters: history windows close first, the baseline is deactivated before its form
	/// is disposed, and the folder is deleted last.
	/// </summary>
	public void Dispose()
	{
		// A snapshot is taken because closing a form removes it from Application.OpenForms while
		// it is being enumerated.
		foreach (Form f in Application.OpenForms.OfType<ItemChangesViewer>().ToArray())
			f.Close();
		if (main != null)
		{
			((Baseline)main.Baseline)?.Deactivate();
			main.Dispose();
		}
		Directory.Delete(dir, true);
	}

	string Project(string file)
	{
		// The .xbl files and one data folder per baseline sit here, e.g.
		// Project("Second/BOOKSDB.XML").
		return Path.Combine(dir, "BaselineExample", "Project", file);
	}

	void Open(string baseline = "Second")
	{
		string xws = Path.Combine(dir, "BaselineExample", "BaselineExample.xws");
		// Only the exact text "<BASELINE>Second<" is rewritten, and the default "Second" leaves
		// the file as it was.
		File.WriteAllText(xws, File.ReadAllText(xws).Replace("<BASELINE>Second<", "<BASELINE>" + baseline + "<"));
		// WorkspaceDef is given the folder that holds the .xws, not the file.
		main = new Form1(new WorkspaceDef(Path.GetDirectoryName(xws)));
		main.Show();
		// Lets the shown form handle its queued messages before the test reads its controls.
		Application.DoEvents();
	}

	// a modal dialog runs its own message loop: a timer on this thread acts on it once shown
	static void WhenShown(string formType, Action<Form> act)
	{
		// This is the Windows Forms timer, so it ticks on this thread through whatever message
		// loop runs, including a modal dialog's.
		var t = new Timer { Interval = 100 };
		t.Tick += (s, e) =>
		{
			// Forms are matched by the name of their runtime type, and only visible ones count, so
			// a form that exists but is not yet shown is passed over.
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == formType);
			if (f == null)
				return;
			// The timer is stopped before act runs, so a handler that opens its own dialog cannot
			// be entered twice; if the form never shows, the timer keeps ticking.
			t.Stop();
			act(f);
		};
		t.Start();
	}

	/// <summary>
	/// Matches a button by Name or by its caption without '&amp;' mnemonic markers, so "&amp;Open"
	/// matches "Open"; a missing button fails with the form's title.
	/// </summary>
	internal static void Click(Form f, string text)
	{
		foreach (Button b in MainWindowTest.All(f).OfType<Button>())
			if (b.Name == text || b.Text.Replace("&", "") == text)
			{
				b.PerformClick();
				return;
			}
		throw new Exception("no button " + text + " in " + f.Text);
	}

	// the baseline property dialog: a name and a description, then OK
	static void Props(string name, string description)
	{
		// This only arms the timer, so the caller must still click the command that shows the
		// dialog.
		WhenShown("BaselineProp", f =>
		{
			f.Controls.Find("txtName", true)[0].Text = name;
			f.Controls.Find("txtDescription", true)[0].Text = description;
			Click(f, "btnOK");
		});
	}

	// Mono's open dialog: its folder typed in, then the file name (it may start in a folder that
	// is not there, its remembered last one or Desktop, and then takes no full path)
	internal static void PickFile(string path)
	{
		WhenShown("DialogForm", f =>
		{
			// Only a combo box of exactly type ComboBox is taken, not a subclass, and the last one
			// is used.
			ComboBox name = MainWindowTest.All(f).OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox));
			// The trailing "/" sends the folder to Open on its own; the file name follows through
			// the same box.
			name.Text = Path.GetDirectoryName(path) + "/";
			Click(f, "Open");
			name.Text = Path.GetFileName(path);
			Click(f, "Open");
		});
	}

	// the explorer of a source of the current baseline, opened by its button (there is one)
	DBExplorer Explorer(string source)
	{
		// The button must belong to the current baseline as well as carry the source name, since
		// one source name can appear once for each baseline; First throws if none matches.
		var sources = (ToolStrip)main.Controls.Find("toolStripDataSources", true)[0];
		sources.Items.Cast<ToolStripItem>().First(b => b.Text == source && ((DatabaseHandler)b.Tag).SourceHandler.Baseline == main.Baseline).PerformClick();
		Application.DoEvents();
		// Returns the last explorer among the MDI children, which the click above opened.
		return main.MdiChildren.OfType<DBExplorer>().Last();
	}

	ToolStripItem Menu(string name)
	{
		// A hidden item fails here with its name before any lookup or click.
		Assert.True(Shown(name), name + " is hidden");
		return Items(main.MainMenuStrip.Items).First(x => x.Name == name);
	}

	bool Shown(string name)
	{
		// Available is false for an item set hidden; First throws for an unknown name.
		return Items(main.MainMenuStrip.Items).First(x => x.Name == name).Available;
	}

	/// <summary>
	/// Walks depth first, yielding each item before its drop-down items, through every level.
	/// </summary>
	static System.Collections.Generic.IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
	{
		foreach (ToolStripItem x in items)
		{
			yield return x;
			if (x is ToolStripDropDownItem d)
				foreach (ToolStripItem y in Items(d.DropDownItems))
					yield return y;
		}
	}

	static XmlElement Xml(string file)
	{
		// Reads the file afresh on each call, so assertions see what was written to disk, not the
		// form's memory.
		var d = new XmlDocument();
		d.Load(file);
		return d.DocumentElement;
	}

	[Fact]
	public void CloseBaseline_MarksItClosedAndTheWorkspaceGoesOnInANewOneThatFollowsIt()
	{
		Open();
		// The confirm dialog's handler arms the property dialog before pressing OK, so Third's
		// name and description are filled in when that dialog follows.
		WhenShown("ConfirmDataSources", f => { Props("Third", "After the second"); Click(f, "btnOk"); });
		Menu("menCloseBL").PerformClick();

		XmlElement second = Xml(Project("Second.xbl"));
		Assert.Equal("CLOSED", second.GetAttribute("STATE"));
		Assert.NotEqual("", second.GetAttribute("CLOSED_ON"));
		XmlElement third = Xml(Project("Third.xbl"));
		Assert.Equal("Second", third.GetAttribute("PARENT"));
		Assert.Equal("After the second", third["DESCRIPTION"].InnerText);
		Assert.True(File.Exists(Project("Third/BOOKSDB.XML")));
		Assert.Equal("Third", main.Baseline.Name);
		Assert.Equal("Second", main.Baseline.ParentBaseline.Name);
		Assert.EndsWith("Third", main.DatabaseManager.ProjectPath);
		// Throws unless BOOKSDB has a button for the new current baseline.
		Explorer("BOOKSDB");
	}

	[Fact]
	public void CloseBaseline_SavesAnUnsavedEditFirstSoTheNewBaselineStartsFromIt()
	{
		Open();
		DBExplorer books = Explorer("BOOKSDB");
		EditTitle(books, Into(books, "Shelf"), "A quiet town", "A loud town");
		// Answers Yes to the message box that closing with an unsaved edit raises; the last
		// assertion finds the new title in Third's copy.
		WhenShown("MessageBoxForm", f => Click(f, "Yes"));
		WhenShown("ConfirmDataSources", f => { Props("Third", ""); Click(f, "btnOk"); });
		Menu("menCloseBL").PerformClick();
		Assert.Equal("Third", main.Baseline.Name);
		Assert.NotNull(Xml(Project("Third/BOOKSDB.XML")).SelectSingleNode("//BOOK[@NAME='A loud town']"));
	}

	[Fact]
	public void StartBaseline_FromTheClosedOneWritesItsFileAndDataCopyAndTheWorkspaceWorksOnIt()
	{
		Open("First");
		// First is closed, so Close is hidden while Start shows; after starting Extra the two
		// swap.
		Assert.False(Shown("menCloseBL"));
		// The property dialog is armed inside the message box handler, before Yes is clicked.
		WhenShown("MessageBoxForm", f => { Props("Extra", "From the first"); Click(f, "Yes"); });
		Menu("menStartBL").PerformClick();

		XmlElement extra = Xml(Project("Extra.xbl"));
		Assert.Equal("First", extra.GetAttribute("PARENT"));
		Assert.Equal("OPEN", extra.GetAttribute("STATE"));
		Assert.Equal(File.ReadAllText(Project("First/BOOKSDB.XML")), File.ReadAllText(Project("Extra/BOOKSDB.XML")));
		Assert.Equal("Extra", main.Baseline.Name);
		Assert.EndsWith("Extra", main.DatabaseManager.ProjectPath);
		Explorer("BOOKSDB");
		Assert.True(Shown("menCloseBL"));
		Assert.False(Shown("menStartBL"));
	}

	[Fact]
	public void OnTheClosedBaseline_TheExplorerOfAFolderOnItsOpenOneOffersNoNewItem()
	{
		string xws = Path.Combine(dir, "BaselineExample", "BaselineExample.xws");
		// Before the workspace opens, the Annex source's baseline is set to Final instead of
		// Draft.
		File.WriteAllText(xws, File.ReadAllText(xws).Replace("BASELINE=\"Draft\"", "BASELINE=\"Final\""));
		Open("First");
		var sources = (ToolStrip)main.Controls.Find("toolStripDataSources", true)[0];
		// The button is picked by its source's baseline name, because Explorer() only finds
		// buttons of the current baseline.
		sources.Items.Cast<ToolStripItem>().First(b => b.Tag is DatabaseHandler h && h.SourceHandler.Baseline.Name == "Final").PerformClick();
		Application.DoEvents();
		DBExplorer annex = main.MdiChildren.OfType<DBExplorer>().Last();
		Into(annex, "Writers");
		// the closed baseline grants no ADD: the new author button goes as the new folder one does
		Assert.False(Tool(annex, "btnAddFolder").Available);
		Assert.False(Tool(annex, "AUTHOR").Available);
	}

	[Fact]
	public void AWorkspaceNamingABaselineNotOnDisk_StartsOnItNewlyCreatedWithACopyOfTheData()
	{
		string project = Path.Combine(dir, "Example", "Project");
		string xws = Path.Combine(dir, "Example", "Example.xws");
		// Names a baseline, Base, that has no .xbl; opening must create Base.xbl as OPEN and copy
		// BOOKSDB.XML into the Base folder.
		File.WriteAllText(xws, File.ReadAllText(xws).Replace("</AUTHOR>", "</AUTHOR><BASELINE>Base</BASELINE>"));
		main = new Form1(new WorkspaceDef(Path.GetDirectoryName(xws)));
		main.Show();
		Application.DoEvents();
		Assert.Equal("OPEN", Xml(Path.Combine(project, "Base.xbl")).GetAttribute("STATE"));
		Assert.Equal(File.ReadAllText(Path.Combine(project, "BOOKSDB.XML")), File.ReadAllText(Path.Combine(project, "Base", "BOOKSDB.XML")));
		Assert.Equal("Base", main.Baseline.Name);
		Assert.NotNull(Row(Into(Explorer("BOOKSDB"), "Shelf"), "A quiet town"));
		Assert.True(Shown("menCloseBL"));
	}

	static ToolStripItem Tool(DBExplorer exp, string name)
	{
		// Searches every tool strip of the explorer; First throws if no item has the name.
		return MainWindowTest.All(exp).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(b => b.Name == name);
	}

	// the item's properties through the explorer's Edit button, its title changed
	static void EditTitle(DBExplorer exp, ListView list, string title, string newTitle)
	{
		// The row is selected first so that Edit acts on that item.
		Row(list, title).Selected = true;
		WhenShown("ItemProperties", f =>
		{
			// The title field is found as the text box holding the old title.
			MainWindowTest.All(f).OfType<TextBox>().First(t => t.Text == title).Text = newTitle;
			Click(f, "btnOK");
		});
		Tool(exp, "btnEditItem").PerformClick();
		Application.DoEvents();
	}

	[Fact]
	public void EditBaseline_RenamesItsFileAndFolderWhereTheWorkspaceThenSavesItsWork()
	{
		Open();
		// Armed before the menu click that shows the property dialog.
		Props("Renamed", "Second, renamed");
		Menu("menEditBL").PerformClick();
		Assert.Equal("Renamed", main.Baseline.Name);
		Assert.False(File.Exists(Project("Second.xbl")));

		DBExplorer books = Explorer("BOOKSDB");
		EditTitle(books, Into(books, "Shelf"), "A quiet town", "A loud town");
		Menu("menSave").PerformClick();
		XmlElement renamed = Xml(Project("Renamed.xbl"));
		Assert.Equal("Renamed", renamed.GetAttribute("NAME"));
		Assert.Equal("Second, renamed", renamed["DESCRIPTION"].InnerText);
		// After saving, the edit is recorded in the renamed file as an ATTRIBUTE with its AFTER
		// value.
		Assert.NotNull(renamed.SelectSingleNode("//EDIT/ATTRIBUTE[@NAME='NAME' and @AFTER='A loud town']"));
		Assert.NotNull(Xml(Project("Renamed/BOOKSDB.XML")).SelectSingleNode("//BOOK[@NAME='A loud town']"));
	}

	[Fact]
	public void AnEditOnTheOpenBaseline_ShowsAsNewUntilSavedThenAsChanged()
	{
		Open();
		DBExplorer authors = Explorer("AUTHORSDB");
		ExListView list = Into(authors, "Writers");
		// The column is found by its header, so the test does not depend on column order.
		int name = list.Columns.Cast<ColumnHeader>().First(c => c.Text == "Name").Index;
		EditTitle(authors, list, "Ada Lovelace", "Ada King");
		// Before a save the icon key ends in <NEW> and the cell is pink; after it the key ends in
		// <CURRENT> and the cell is yellow.
		Assert.Equal("AUTHOR<NEW>", Row(list, "Ada King").ImageKey);
		Assert.Equal(System.Drawing.Color.LightPink, Row(list, "Ada King").SubItems[name].BackColor);
		Menu("menSave").PerformClick();
		Application.DoEvents();
		Assert.Equal("AUTHOR<CURRENT>", Row(list, "Ada King").ImageKey);
		Assert.Equal(System.Drawing.Color.LightYellow, Row(list, "Ada King").SubItems[name].BackColor);
	}

	[Fact]
	public void SelectBaselines_OfADataSourceFolderRestartsTheWorkspaceOnIt()
	{
		Open();
		WhenShown("BaselineSettings", f =>
		{
			var list = (ListView)f.Controls.Find("lstProjects", true)[0];
			// The second column of a row shows that folder's baseline.
			Assert.Equal("Draft", list.Items[0].SubItems[1].Text);
			list.Items[0].Selected = true;
			// Armed before the double click that opens the file dialog.
			PickFile(Path.Combine(dir, "BaselineExample", "Annex", "Final.xbl"));
			// OnDoubleClick is protected, so reflection raises it in place of a mouse double
			// click.
			typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
			Assert.Equal("Final", list.Items[0].SubItems[1].Text);
			Click(f, "btnOk");
		});
		Menu("menSwitchToBL").PerformClick();

		// Single fails unless exactly one source's file name contains "Annex".
		DataSource annex = ((GeneralManager)main.DatabaseManager).Databases.Cast<DatabaseHandler>().Select(h => h.SourceHandler).Single(d => d.FileName.Contains("Annex"));
		Assert.Equal("Final", annex.Baseline.Name);
		// The node is found only if Final's data was loaded.
		Assert.NotNull(annex.GetNodeById("23,AUTHORS"));
		Assert.Equal("Second", main.Baseline.Name);
		// the restarted workspace lists its data-source folders once
		int rows = 0;
		// The dialog is opened again only to count its rows, then closed; two rows show no folder
		// was listed twice after the restart.
		WhenShown("BaselineSettings", f => { rows = ((ListView)f.Controls.Find("lstProjects", true)[0]).Items.Count; f.Close(); });
		Menu("menSwitchToBL").PerformClick();
		Assert.Equal(2, rows);
	}

	[Fact]
	public void SelectBaselines_OfTheWorkspacesProjectFolderRestartsTheWorkspaceOnIt()
	{
		Open();
		WhenShown("BaselineSettings", f =>
		{
			var list = (ListView)f.Controls.Find("lstProjects", true)[0];
			// Single fails unless exactly one row shows Second.
			list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "Second").Selected = true;
			PickFile(Project("First.xbl"));
			typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
			Click(f, "btnOk");
		});
		Menu("menSwitchToBL").PerformClick();
		Assert.Equal("First", main.Baseline.Name);
		Assert.EndsWith("First", main.DatabaseManager.ProjectPath);
	}

	// the explorer's list opened on the item of that text, as a double click does
	static ExListView Into(DBExplorer exp, string text)
	{
		// The explorer's first list view is used, and the same control is returned, now showing
		// the opened item's contents.
		var list = MainWindowTest.All(exp).OfType<ExListView>().First();
		list.Items.Cast<ListViewItem>().First(i => i.Text == text).Selected = true;
		typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
		Application.DoEvents();
		return list;
	}

	static ListViewItem Row(ListView list, string text)
	{
		// Matches on the first column's text; First throws if no row has it.
		return list.Items.Cast<ListViewItem>().First(i => i.Text == text);
	}

	[Fact]
	public void ShowEvolutions_SinceAParentOrTheBeginningMarksItemsByIconAndChangedAttributesByColour()
	{
		Open();
		ExListView books = Into(Explorer("BOOKSDB"), "Shelf");
		int genre = books.Columns.Cast<ColumnHeader>().First(c => c.Text == "Genre").Index;
		int title = books.Columns.Cast<ColumnHeader>().First(c => c.Text == "Title").Index;
		// In the same row, Genre is yellow while Title is green, and the icon key ends in
		// <CURRENT>.
		Assert.Equal(System.Drawing.Color.LightYellow, Row(books, "A quiet town").SubItems[genre].BackColor);
		Assert.Equal(System.Drawing.Color.LightGreen, Row(books, "A quiet town").SubItems[title].BackColor);
		Assert.Equal("BOOK<CURRENT>", Row(books, "A quiet town").ImageKey);

		ExListView authors = Into(Explorer("AUTHORSDB"), "Writers");
		Assert.Equal("AUTHOR<CURRENT>", Row(authors, "John Roe").ImageKey);
		Assert.Equal("AUTHOR<BL>", Row(authors, "Jane Doe").ImageKey);
		// each key has its marked icon among the list's images
		Assert.All(new[] { "John Roe", "Jane Doe" }, n => Assert.True(Row(authors, n).ImageList.Images.ContainsKey(Row(authors, n).ImageKey)));
		var since = (ToolStripMenuItem)Menu("menShowBLEvol");
		// The drop-down is opened before its item is clicked; with the reference moved to The Big
		// Bang, Jane Doe turns CURRENT and Ada Lovelace shows BL.
		since.ShowDropDown();
		since.DropDownItems.Cast<ToolStripItem>().First(x => x.Text == "The Big Bang").PerformClick();
		Application.DoEvents();
		Assert.Equal("AUTHOR<CURRENT>", Row(authors, "Jane Doe").ImageKey);
		Assert.Equal("AUTHOR<BL>", Row(authors, "Ada Lovelace").ImageKey);
	}

	[Fact]
	public void BaselineView_ShowsAnItemsValuesInAColumnPerBaseline()
	{
		Open();
		DBExplorer books = Explorer("BOOKSDB");
		Into(books, "Shelf");
		// The first entry of the Baseline view drop-down switches the explorer to that view.
		var view = MainWindowTest.All(books).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>()).First(b => b.Text == "Baseline view");
		view.DropDownItems[0].PerformClick();
		Application.DoEvents();
		// The view is found as the list view that is now visible.
		var list = MainWindowTest.All(books).OfType<ExListView>().First(l => l.Visible);
		Assert.Equal(new[] { "Attributes/Items", "Second", "First" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
		Func<string, string, string> values = (id, attr) =>
		{
			// Rows are grouped by item, with the group's Tag holding the item node and the row
			// text holding the attribute label; sub-items 1 and 2 are the Second and First
			// columns, so "POETRY|NOVEL" gives Genre in each.
			ListViewItem i = list.Items.Cast<ListViewItem>().First(x => ((XmlNode)x.Group.Tag).Attributes["ID"].Value == id && x.Text == attr);
			return i.SubItems[1].Text + "|" + i.SubItems[2].Text;
		};
		Assert.Equal("POETRY|NOVEL", values("4,BOOKS", "Genre"));
		// an attribute the older baseline did not have yet
		Assert.Equal("1843-09-01|", values("3,BOOKS", "Published"));

		// as a view of the multi-view explorer of AUTHORS, from its renderer bar
		DBExplorer authors = Explorer("AUTHORSDB");
		MainWindowTest.All(authors).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>()).First(b => b.Text == "Baseline view").DropDownItems[0].PerformClick();
		Application.DoEvents();
		// Single fails unless exactly one container holds a BaselineRenderer.
		RendererContainerForm added = MainWindowTest.All(authors).OfType<RendererContainerForm>().Single(f => f.Renderer is BaselineRenderer);
		Assert.Equal(new[] { "Attributes/Items", "Second", "First" }, MainWindowTest.All(added).OfType<ExListView>().First().Columns.Cast<ColumnHeader>().Select(c => c.Text));
	}

	[Fact]
	public void BaselineView_DragsTheItemsOfTheSelectedRowsAndDropsOnTheItemOfARow()
	{
		Open();
		DBExplorer books = Explorer("BOOKSDB");
		Into(books, "Shelf");
		MainWindowTest.All(books).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>()).First(b => b.Text == "Baseline view").DropDownItems[0].PerformClick();
		Application.DoEvents();
		var list = MainWindowTest.All(books).OfType<ExListView>().First(l => l.Visible);
		XmlNode town = books.RootItem.OwnerDocument.SelectSingleNode("//BOOK[@ID='4,BOOKS']");
		// Groups are matched to the book by reference, so this picks every row of that one book.
		ListViewItem[] rows = list.Items.Cast<ListViewItem>().Where(i => i.Group.Tag == town).ToArray();
		// two rows of a book dragged carry the book (the explorer's handler, which would start the drag, set aside)
		var np = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		// RenderingContext is a private field, so it is read through reflection.
		var renderer = ((RendererContext)typeof(DBExplorer).GetField("RenderingContext", np).GetValue(books)).renderer;
		System.Collections.ArrayList dragged = null;
		// The renderer's private drag delegate is replaced, so the drag only records its items
		// instead of starting a real drag.
		typeof(BaselineRenderer).GetField("OnItemDrag", np).SetValue(renderer, (ToolInterfaces.IWorkspaceForm.DragDropEventHandler)((s, e) => dragged = e.Data.Items));
		rows[0].Selected = rows[1].Selected = true;
		// Two selected rows of one book must give one item, the book.
		typeof(ListView).GetMethod("OnItemDrag", np).Invoke(list, new object[] { new ItemDragEventArgs(MouseButtons.Left, rows[0]) });
		Assert.Equal(new[] { town }, dragged.Cast<XmlNode>());
		// an author dropped on a row of the book is linked under the book
		var gm = (GeneralManager)main.DatabaseManager;
		XmlNode ada = Explorer("AUTHORSDB").RootItem.OwnerDocument.SelectSingleNode("//AUTHOR[@ID='3,AUTHORS']");
		// A point 5 pixels inside the first row, turned into screen coordinates, which
		// DragEventArgs carries.
		System.Drawing.Point p = list.PointToScreen(new System.Drawing.Point(rows[0].Bounds.X + 5, rows[0].Bounds.Y + 5));
		// The data object is built by the manager from a packet holding the author, with every
		// effect allowed.
		var drag = new DragEventArgs(gm.QueryToolsForDataObject(new ToolInterfaces.DataPacket(gm, new System.Collections.ArrayList { ada })), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
		typeof(Control).GetMethod("OnDragOver", np).Invoke(list, new object[] { drag });
		// Drag-over must choose Link, and the drop then adds a second L2AUTHOR under the book.
		Assert.Equal(DragDropEffects.Link, drag.Effect);
		typeof(Control).GetMethod("OnDragDrop", np).Invoke(list, new object[] { drag });
		Assert.Equal(2, town.SelectNodes("L2AUTHOR").Count);
	}

	[Fact]
	public void VerticalView_HeadsItsColumnsWithTheItemsNames()
	{
		Open();
		DBExplorer authors = Explorer("AUTHORSDB");
		Into(authors, "Writers");
		ExListView details = MainWindowTest.All(authors).OfType<ExListView>().Last();
		// The first column is passed over; the next three must carry the authors' names in this
		// order.
		Assert.Equal(new[] { "Ada Lovelace", "Jane Doe", "John Roe" }, details.Columns.Cast<ColumnHeader>().Skip(1).Take(3).Select(c => c.Text));
	}

	[Fact]
	public void ItemHistory_ListsTheItemsChangesAndRestoringABeforeStateCancelsThatEvolution()
	{
		Open();
		DBExplorer books = Explorer("BOOKSDB");
		ExListView list = Into(books, "Shelf");
		Row(list, "A quiet town").Selected = true;
		Application.DoEvents();
		Tool(books, "btnHistory").PerformClick();
		Application.DoEvents();
		Form history = Application.OpenForms.Cast<Form>().Last(f => f is ItemChangesViewer);
		var changes = (ListView)history.Controls.Find("lstHistory", true)[0];
		// Single fails unless the history has exactly one row; its sub-items 1 to 3 are joined and
		// split again so they compare as an array.
		Assert.Equal(new[] { "Second", "Edit attribute", "Genre [GENRE]" }, changes.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + "|" + i.SubItems[2].Text + "|" + i.SubItems[3].Text).Single().Split('|'));
		changes.Items[0].Selected = true;
		// Raising OnClick lets the viewer react to the selection as it does to a click.
		typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(changes, new object[] { EventArgs.Empty });
		Click(history, "btnRestore");
		Application.DoEvents();

		Assert.Empty(changes.Items);
		Assert.Equal("NOVEL", ((XmlNode)Row(list, "A quiet town").Tag).Attributes["GENRE"].Value);
		Assert.Equal("Novel", Row(list, "A quiet town").SubItems[list.Columns.Cast<ColumnHeader>().First(c => c.Text == "Genre").Index].Text);
		Assert.Equal("BOOK<CURRENT>", Row(list, "A quiet town").ImageKey);
		Menu("menSave").PerformClick();
		// After the restore and a save, no EDIT is left under the book's CREATION in Second.xbl.
		Assert.Null(Xml(Project("Second.xbl")).SelectSingleNode("//CREATION[@ID='4,BOOKS']/EDIT"));
		Assert.Equal("NOVEL", ((XmlElement)Xml(Project("Second/BOOKSDB.XML")).SelectSingleNode("//BOOK[@ID='4,BOOKS']")).GetAttribute("GENRE"));
	}

	[Fact]
	public void ItemHistory_RestoringADeletedItemAfterASaveBringsItBackIntoTheFile()
	{
		Open();
		DBExplorer authors = Explorer("AUTHORSDB");
		ExListView list = Into(authors, "Writers");
		Row(list, "Ada Lovelace").Selected = true;
		// Answers Yes to the delete confirmation.
		WhenShown("MessageBoxForm", f => Click(f, "Yes"));
		Tool(authors, "btnDeleteItem").PerformClick();
		Menu("menSave").PerformClick();
		// The explorer is fetched again after the save, and the Writers folder is selected so that
		// the history shown is the folder's.
		authors = Explorer("AUTHORSDB");
		Row(MainWindowTest.All(authors).OfType<ExListView>().First(), "Writers").Selected = true;
		Tool(authors, "btnHistory").PerformClick();
		Application.DoEvents();
		var changes = (ListView)Application.OpenForms.Cast<Form>().Last(f => f is ItemChangesViewer).Controls.Find("lstHistory", true)[0];
		changes.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "Delete child").Selected = true;
		typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(changes, new object[] { EventArgs.Empty });
		// Answers No to the message box the restore raises; the deleted author must still come
		// back.
		WhenShown("MessageBoxForm", f => Click(f, "No"));
		Click(changes.FindForm(), "btnRestore");
		Application.DoEvents();

		Assert.DoesNotContain(changes.Items.Cast<ListViewItem>(), i => i.SubItems[2].Text == "Delete child");
		Menu("menSave").PerformClick();
		// After the save, no DELETION stays in the baseline file, and the author is back in the
		// data file.
		Assert.Null(Xml(Project("Second.xbl")).SelectSingleNode("//DELETION"));
		Assert.NotNull(Xml(Project("Second/AUTHORSDB.XML")).SelectSingleNode("//AUTHOR[@ID='3,AUTHORS' and @NAME='Ada Lovelace']"));
	}
}
