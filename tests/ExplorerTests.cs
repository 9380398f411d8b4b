/*
 * Drives the explorer window through the main window's own buttons, menus and dialogs, the way a
 * user would. Each test follows the same order: Change edits copied files first, Open starts the
 * workspace and clicks a data-source button, and then the helpers act on the explorer kept in exp.
 * Exceptions thrown inside event handlers are caught through Application.ThreadException into a
 * static field, and Pump rethrows them after running the message loop. Modal dialogs are answered
 * by a timer that Answer or WhenShownOf starts before the click that shows the dialog. Protected
 * On... handlers and private members are reached through reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using MadcatControls;
using ToolInterfaces;
using Xunit;

// The explorer window (DBExplorer) as Form1 opens it from a data-source button, on a copy of the example workspace.
[Collection("WinForms")]
public class ExplorerTests : MainWindowTest
{
	/// <summary>
	/// Set by Open and set again by tests that close and reopen the window. Button, List, Status
	/// and Node all read it, so each of them needs Open to have run first.
	/// </summary>
	DBExplorer exp;
	/// <summary>
	/// Static because Pump and the handler are static. It holds the first captured handler
	/// exception until the next test's constructor clears it, so once it is set, every later Pump
	/// in the same test throws again.
	/// </summary>
	static Exception failure;
	/// <summary>
	/// Kept as one delegate instance so that Dispose can remove the same handler it added. A fresh
	/// lambda there would not unsubscribe.
	/// </summary>
	static readonly ThreadExceptionEventHandler onFailure = (s, e) => failure = e.Exception;

	public ExplorerTests() : base(Path.Combine(Bin, "Example"), "Example.xws")
	{
		// File.Copy without overwrite throws if the target exists, so each test needs a dir that
		// does not yet have these two files in Types.
		Directory.CreateDirectory(Path.Combine(dir, "Types"));
		File.Copy(Path.Combine(Bin, "FolderTypeHandler.dll"), Path.Combine(dir, "Types", "FOLDER.dll"));
		File.Copy(Path.Combine(Bin, "ItemTypeHandler.dll"), Path.Combine(dir, "Types", "ITEM.dll"));
		// Cleared here because the field is static and outlives the previous test's instance.
		failure = null;
		Application.ThreadException += onFailure;
	}

	public override void Dispose()
	{
		// Unsubscribed before the base disposes, so a later test's exceptions never reach this
		// instance.
		Application.ThreadException -= onFailure;
		base.Dispose();
	}

	// changes a copied file (a model, the data) before the workspace is opened
	void Change(string file, string from, string to)
	{
		string f = Path.Combine(dir, file);
		// String.Replace changes every occurrence, so a pattern such as "</SHELF>" hits each
		// closing tag. A pattern that is not found leaves the file unchanged without any error,
		// and the test then fails later, at its assertions.
		File.WriteAllText(f, File.ReadAllText(f).Replace(from, to));
	}

	// the workspace as Startup opens it, then the source's data-source button
	DBExplorer Open(string source = "BOOKS")
	{
		Start();
		Pump();
		// Looks through every tool strip of the main window for the button whose Tag is a
		// DatabaseHandler with the named model. First throws if there is none.
		ToolStripItem btn = Strips(main).SelectMany(s => s.Items.Cast<ToolStripItem>())
			.First(b => b.Tag is DatabaseHandler && ((DatabaseHandler)b.Tag).Model.Name == source);
		btn.PerformClick();
		Pump();
		// Takes the last DBExplorer among the MDI children, which is also how the reopening tests
		// pick up the new window.
		exp = main.MdiChildren.OfType<DBExplorer>().Last();
		return exp;
	}

	static void Pump()
	{
		// Twenty rounds of DoEvents with a 5 ms sleep, about 100 ms in all. This is roughly one
		// interval of the WhenShownOf timer, so one Pump may or may not see a tick.
		for (int i = 0; i < 20; i++)
		{
			// Processes posted messages and timer ticks on this thread, which is how clicks and
			// handlers raised above finish their work.
			Application.DoEvents();
			Thread.Sleep(5);
		}
		// an exception in an event handler comes here through Application.ThreadException
		if (failure != null)
			throw new Exception("event handler failed", failure);
	}

	/// <summary>
	/// Depth-first and lazy. It yields a match and then searches that match's own children too.
	/// Each enumeration walks the live control tree again, so List and Status always find the
	/// current controls even after a renderer rebuilds them.
	/// </summary>
	static System.Collections.Generic.IEnumerable<T> All<T>(Control c) where T : Control
	{
		foreach (Control k in c.Controls)
		{
			if (k is T) yield return (T)k;
			foreach (T t in All<T>(k)) yield return t;
		}
	}

	/// <summary>
	/// MenuStrip and StatusStrip derive from ToolStrip, so the main menu and the status bar are
	/// included as well.
	/// </summary>
	static System.Collections.Generic.IEnumerable<ToolStrip> Strips(Control c)
	{
		return All<ToolStrip>(c);
	}

	ToolStripItem Button(string name)
	{
		// Only the top-level Items of the explorer's strips are searched, not drop-down children.
		// First throws if the name is absent.
		return Strips(exp).SelectMany(s => s.Items.Cast<ToolStripItem>()).First(b => b.Name == name);
	}

	/// <summary>
	/// Found again on every access, so a list replaced by a view change is picked up.
	/// </summary>
	ExListView List { get { return All<ExListView>(exp).First(); } }

	/// <summary>
	/// The Text of each item in list order, which is the first column in the details view.
	/// </summary>
	string[] Texts { get { return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); } }

	/// <summary>
	/// The first item of the first status strip in the explorer.
	/// </summary>
	string Status { get { return All<StatusStrip>(exp).First().Items[0].Text; } }

	XmlNode Node(string xpath)
	{
		// Evaluated against the whole document that owns the current root, so "//SHELF" finds the
		// node whatever folder is shown.
		return exp.RootItem.OwnerDocument.SelectSingleNode(xpath);
	}

	// calls a protected On... method, as the control does on the user's act
	static void Raise(object o, string method, EventArgs e)
	{
		// Searches public and non-public instance methods, inherited ones included, for the first
		// one with the given name and a single parameter that accepts e. For example, a
		// DragEventArgs picks OnDragOver(DragEventArgs).
		MethodInfo m = o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.First(x => x.Name == method && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(e));
		// An exception thrown inside the invoked method comes out wrapped in a
		// TargetInvocationException.
		m.Invoke(o, new object[] { e });
		Pump();
	}

	void Select(params string[] texts)
	{
		// Clears the selection first, so the items named are the whole selection afterwards. Every
		// item whose text matches is selected, duplicates included.
		List.SelectedItems.Clear();
		foreach (ListViewItem i in List.Items)
			if (texts.Contains(i.Text)) i.Selected = true;
		Pump();
	}

	// a modal dialog runs its own message loop: a timer on this thread acts on it once shown
	static void WhenShownOf(string formType, Action<Form> act)
	{
		// Created on the test thread, so its ticks also run inside the message loop of a modal
		// dialog shown from this thread. Call it before the action that shows the dialog, because
		// ShowDialog does not return until the dialog closes.
		var t = new System.Windows.Forms.Timer { Interval = 100 };
		t.Tick += (s, e) =>
		{
			// The first visible open form whose type name matches. Until one appears the timer
			// keeps ticking, so one that never matches stays armed and acts on a later form of
			// that type.
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == formType);
			if (f == null)
				return;
			// Stopped before act, because act may itself open a modal dialog. During that dialog's
			// loop a running timer would find the same form again and act twice.
			t.Stop();
			act(f);
		};
		t.Start();
	}

	static void Answer(string formType, DialogResult r)
	{
		// Setting DialogResult on a form shown modally closes it with that result.
		WhenShownOf(formType, f => f.DialogResult = r);
	}

	void Undo()
	{
		// Only one level deep: the drop-down items of each top-level menu, searched for
		// undoToolStripMenuItem.
		main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
			.First(m => m.Name == "undoToolStripMenuItem").PerformClick();
		Pump();
	}

	// a check button clicked: it changes state
	void Toggle(string name)
	{
		// The cast throws if the named item is not a ToolStripButton.
		var b = (ToolStripButton)Button(name);
		bool was = b.Checked;
		b.PerformClick();
		// Checked before Pump, so the state must change during the click itself.
		Assert.NotEqual(was, b.Checked);
		Pump();
	}

	void Go(string xpath)
	{
		// Sets the explorer's root directly instead of navigating, to the node found by the XPath
		// in the current data.
		exp.RootItem = Node(xpath);
		Pump();
	}

	[Fact]
	public void BrowseTheTreeAndTheList()
	{
		// The model asks for the classic tree, so an ExTreeView is there to find.
		Change("Models/BOOKS.xml", "<DATAMODEL ", "<DATAMODEL TREEVIEW=\"CLASSIC\" ");
		Open();
		// Right after opening, the list holds the single entry "Shelf".
		Assert.Equal(new[] { "Shelf" }, Texts);
		ExTreeView tree = All<ExTreeView>(exp).First();
		// an item not yet in the tree, shown: the tree opens down to it and selects its node
		Go("//BOOK[@NAME='A quiet town']");
		// The selected node's Tag is the very XmlNode that was shown.
		Assert.Same(exp.RootItem, tree.SelectedNode.Tag);
		Go("/*");
		TreeNode shelf = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Shelf");
		// A single left click on the Shelf node, delivered through the protected handler with
		// coordinates 0,0.
		Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(shelf, MouseButtons.Left, 1, 0, 0));
		Assert.Equal(new[] { "Notes on the engine", "A quiet town", "Novels" }, Texts);
		Assert.Equal(@"1 item selected. Current folder is \\Books\Shelf", Status);
		Select("A quiet town");
		// A double-click on the selected book opens it: the book becomes the root and its one
		// link, Jane Doe, fills the list.
		Raise(List, "OnDoubleClick", EventArgs.Empty);
		Assert.Equal("A quiet town", exp.RootItem.Attributes["NAME"].Value);
		Assert.Equal(new[] { "Jane Doe" }, Texts);
		Button("btnGoToParent").PerformClick();
		Pump();
		Assert.Equal("Shelf", exp.RootItem.Attributes["NAME"].Value);
	}
	[Fact]
	public void SelectionEnablesTheButtonsAndTheModelsActions()
	{
		Open();
		Go("//SHELF");
		Select("A quiet town");
		// A single selection enables editing, deleting and copying, together with the model's
		// SHOW_NAME button on the main window.
		Assert.True(Button("btnEditItem").Enabled && Button("btnDeleteItem").Enabled && Button("btnCopy").Enabled);
		Assert.True(Strips(main).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(b => b.Name == "SHOW_NAME").Enabled);
		Assert.Equal(@"1 item selected. Current folder is \\Books\Shelf", Status);
		Select("A quiet town", "Notes on the engine");
		// With two items selected, editing is disabled while deleting stays enabled.
		Assert.False(Button("btnEditItem").Enabled);
		Assert.True(Button("btnDeleteItem").Enabled);
	}

	[Fact]
	public void NewFolderAndNewItemAreUndoable()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		Pump();
		Assert.Contains("New folder", Texts);
		Undo();
		Assert.DoesNotContain("New folder", Texts);
		// Armed before the click, because the new item's properties dialog is modal. OK keeps the
		// new book.
		Answer("ItemProperties", DialogResult.OK);
		Button("BOOK").PerformClick();
		Pump();
		Assert.Contains("New book", Texts);
		// Cancel drops the second new book, so only one remains.
		Answer("ItemProperties", DialogResult.Cancel);
		Button("BOOK").PerformClick();
		Pump();
		Assert.Single(Texts.Where(t => t == "New book"));
		// One Undo removes the kept book, so the cancelled one left no undo step of its own.
		Undo();
		Assert.DoesNotContain("New book", Texts);
	}

	[Fact]
	public void NewLinkFromTheLinkDropDown()
	{
		Open();
		Go("//BOOK[@NAME='A quiet town']");
		// The link button of the shown book. Its drop-down's first entry is the folder "Writers",
		// whose own entries are the authors.
		var link = (ToolStripDropDownItem)Button("btnLinkAUTHORSAUTHOR");
		Assert.True(link.Enabled);
		link.ShowDropDown();
		Pump();
		var writers = (ToolStripDropDownItem)link.DropDownItems[0];
		Assert.Equal("Writers", writers.Text);
		writers.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Ada Lovelace").PerformClick();
		link.HideDropDown();
		Pump();
		// The new link is listed after the existing one.
		Assert.Equal(new[] { "Jane Doe", "Ada Lovelace" }, Texts);
	}

	[Fact]
	public void EditDeleteAndTheInlineForm()
	{
		// LASTID is raised to match the two books added below with IDs 7 and 8.
		Change("Project/BOOKSDB.XML", "LASTID=\"6\"", "LASTID=\"8\"");
		// Two extra books are placed in the shelf for the multi-item edit at the end of this test.
		Change("Project/BOOKSDB.XML", "</SHELF>", "<BOOK NAME=\"Third\" ID=\"7,BOOKS\" GENRE=\"NOVEL\"/><BOOK NAME=\"Fourth\" ID=\"8,BOOKS\" GENRE=\"NOVEL\"/></SHELF>");
		Open();
		Go("//SHELF");
		Select("A quiet town");
		Answer("ItemProperties", DialogResult.OK);
		Button("btnEditItem").PerformClick();
		Pump();
		// No to the delete confirmation keeps the book. The Yes that follows deletes it, and Undo
		// brings it back.
		Answer("MessageBoxForm", DialogResult.No);
		Button("btnDeleteItem").PerformClick();
		Pump();
		Assert.Contains("A quiet town", Texts);
		Select("A quiet town");
		Answer("MessageBoxForm", DialogResult.Yes);
		Button("btnDeleteItem").PerformClick();
		Pump();
		Assert.DoesNotContain("A quiet town", Texts);
		Undo();
		Assert.Contains("A quiet town", Texts);
		// the renderer's inline form
		Select("A quiet town");
		Toggle("btnShowForm");
		// The inline form's name box is found by its current text.
		TextBox name = All<TextBox>(All<ItemEditor>(exp).First()).First(t => t.Text == "A quiet town");
		name.Text = "A town";
		All<System.Windows.Forms.Button>(exp).First(b => b.Text == "Apply changes").PerformClick();
		Pump();
		// The edit reaches the data node with ID 4, the book shown as "A quiet town".
		Assert.Equal("A town", Node("//BOOK[@ID='4,BOOKS']").Attributes["NAME"].Value);
		Assert.Contains("A town", Texts);
		// two books, then another, larger selection: the form saves into the books selected last only
		ItemEditor form = All<ItemEditor>(exp).First();
		// Two item sets are given in turn. Only the last one, books 4, 7 and 8, receives the save.
		form.Items = new ArrayList { Node("//BOOK[@ID='3,BOOKS']"), Node("//BOOK[@ID='4,BOOKS']") };
		form.Items = new ArrayList { Node("//BOOK[@ID='4,BOOKS']"), Node("//BOOK[@ID='7,BOOKS']"), Node("//BOOK[@ID='8,BOOKS']") };
		// The NAME field is found by its parameter Tag rather than by its text, since its text
		// depends on the items set.
		All<TextBox>(form).First(t => t.Tag is Parameters.IParameter && ((Parameters.IParameter)t.Tag).Name == "NAME").Text = "Same";
		form.SaveChanges();
		Assert.Equal("Same", Node("//BOOK[@ID='7,BOOKS']").Attributes["NAME"].Value);
		// Book 3 was only in the earlier set, so it keeps its name.
		Assert.Equal("Notes on the engine", Node("//BOOK[@ID='3,BOOKS']").Attributes["NAME"].Value);
	}

	[Fact]
	public void CopyPasteAndDragAndDrop()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		Pump();
		Select("A quiet town");
		Button("btnCopy").PerformClick();
		// //FOLDER selects the first FOLDER node, which is the folder created above.
		Go("//FOLDER");
		Button("btnPaste").PerformClick();
		Pump();
		Assert.Contains("A quiet town", Texts);
		// drags a book over "New folder" and drops it: a move, a copy with Ctrl, a link with Ctrl+Alt
		Go("//SHELF");
		// KeyState 8 is the Ctrl bit, so the drag copies and the original stays in the list.
		Drag("Notes on the engine", "New folder", 8, DragDropEffects.Copy);
		Assert.Contains("Notes on the engine", Texts);
		Drag("Notes on the engine", "New folder", 0, DragDropEffects.Move);
		Assert.DoesNotContain("Notes on the engine", Texts);
		// 40 is 8 (Ctrl) plus 32 (Alt), which asks for a link.
		Drag("A quiet town", "New folder", 40, DragDropEffects.Link);
		Go("//FOLDER");
		// Sorted, because the order in which pasted and dropped items are listed is not asserted.
		Assert.Equal(new[] { "A quiet town", "A quiet town", "Notes on the engine", "Notes on the engine", "Novels" }, Texts.OrderBy(t => t));
		// An item dropped onto itself gets no effect, and Drag then skips the drop.
		Drag("A quiet town", "A quiet town", 0, DragDropEffects.None);
	}

	void Drag(string what, string onto, int keys, DragDropEffects expected)
	{
		Select(what);
		var gm = (GeneralManager)exp.DataManager;
		// The data object is built through the manager's tools, as a drag from the list would be,
		// carrying the selected item's node.
		DataObject data = gm.QueryToolsForDataObject(new DataPacket(gm, new ArrayList { List.SelectedItems[0].Tag }));
		ListViewItem target = List.Items.Cast<ListViewItem>().First(i => i.Text == onto);
		// DragEventArgs carries screen coordinates, so the point 5,5 inside the target's bounds is
		// converted from list coordinates.
		System.Drawing.Point p = List.PointToScreen(new System.Drawing.Point(target.Bounds.X + 5, target.Bounds.Y + 5));
		// All effects are allowed and the effect starts as None. OnDragOver sets it, and the same
		// args go on to OnDragDrop.
		var e = new DragEventArgs(data, keys, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
		Raise(List, "OnDragOver", e);
		Assert.Equal(expected, e.Effect);
		if (e.Effect != DragDropEffects.None)
			Raise(List, "OnDragDrop", e);
	}

	[Fact]
	public void CutThenPasteMovesOnce()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		Pump();
		Select("A quiet town");
		Button("btnCut").PerformClick();
		Go("//FOLDER");
		Button("btnPaste").PerformClick();
		Pump();
		// After the paste the cut book has moved under the folder.
		Assert.Equal("FOLDER", Node("//BOOK[@ID='4,BOOKS']").ParentNode.Name);
		// the next paste copies
		Go("//SHELF");
		Button("btnPaste").PerformClick();
		Pump();
		// The second paste leaves book 4 under the folder while the shelf lists "A quiet town"
		// again, so the cut was used up by the first paste and this one copied.
		Assert.Equal("FOLDER", Node("//BOOK[@ID='4,BOOKS']").ParentNode.Name);
		Assert.Contains("A quiet town", Texts);
	}

	[Fact]
	public void TheSlicesTreeTakesADrop()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		Pump();
		// "Notes on the engine" dragged from the list onto the slice of "New folder"
		Select("Notes on the engine");
		var gm = (GeneralManager)exp.DataManager;
		DataObject data = gm.QueryToolsForDataObject(new DataPacket(gm, new ArrayList { List.SelectedItems[0].Tag }));
		SlicesControl tree = All<SlicesControl>(exp).First();
		// Scans each pixel row at x = 5 from the top for the first slice whose item is FOLDER.
		// First throws if no row shows one.
		int y = Enumerable.Range(0, tree.Height).First(i => tree.GetSliceAt(new System.Drawing.Point(5, i))?.Item.Name == "FOLDER");
		System.Drawing.Point p = tree.PointToScreen(new System.Drawing.Point(5, y));
		// KeyState 0, no modifier key, so the slice tree is expected to move.
		var e = new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
		Raise(tree, "OnDragOver", e);
		Assert.Equal(DragDropEffects.Move, e.Effect);
		Raise(tree, "OnDragDrop", e);
		Assert.Equal("FOLDER", Node("//BOOK[@ID='3,BOOKS']").ParentNode.Name);
		// The shelf's slices no longer show the moved book.
		Assert.DoesNotContain("Notes on the engine", tree.ParentSlice.ChildSlices.Select(c => c.Text));
	}

	[Fact]
	public void DeletingTheShownFolderShowsItsParent()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		// No Pump after adding the folder, because Go pumps before the folder is needed.
		Go("//FOLDER");
		Answer("MessageBoxForm", DialogResult.Yes);
		Button("btnDeleteItem").PerformClick();
		Pump();
		// After the shown folder is deleted, its parent Shelf becomes the root.
		Assert.Equal("Shelf", exp.RootItem.Attributes["NAME"].Value);
		Button("btnGoToParent").PerformClick();
		Pump();
		// The shelf's parent is the data root, BOOKSDB.
		Assert.Equal("BOOKSDB", exp.RootItem.Name);
	}

	[Fact]
	public void FollowALinkWhereUsedSearchAndPrint()
	{
		Open();
		Go("//BOOK[@NAME='A quiet town']");
		Select("Jane Doe");
		// Following the selected link opens the AUTHORS explorer at the Writers folder.
		Button("btnShowTarget").PerformClick();
		Pump();
		DBExplorer authors = main.MdiChildren.OfType<DBExplorer>().First(x => x.Name == "AUTHORS");
		Assert.Equal("Writers", authors.RootItem.Attributes["NAME"].Value);
		Go("//SHELF");
		Select("A quiet town");
		foreach (string b in new[] { "btnWhereUsed", "btnSearch", "btnPrintItem" })
			Button(b).PerformClick();
		Pump();
		// Two search windows, one from where-used and one from search, plus one print preview.
		Assert.Equal(2, main.OwnedForms.Count(f => f.GetType().Name == "SearchForm"));
		Assert.Single(main.OwnedForms.Where(f => f.GetType().Name == "PrintPreview"));
	}

	[Fact]
	public void TreeRenderersFiltersAndColumns()
	{
		Open();
		Go("//SHELF");
		Toggle("btnShowTree");
		Assert.False(exp.TreeVisible);
		ToolStrip bar = Strips(exp).First(t => t.Name == "RendererBar");
		var list = (ToolStripDropDownItem)bar.Items.Cast<ToolStripItem>().First(i => i.Text == "List view");
		// The Details entry is looked up by item name in the "List view" drop-down.
		list.DropDownItems["Details"].PerformClick();
		Pump();
		Assert.Equal(View.Details, List.View);
		// column settings kept per folder
		Assert.Equal(new[] { "Title", "Type", "Genre" }, List.Columns.Cast<ColumnHeader>().Select(c => c.Text).Take(3));
		// The width is set, then the test leaves the folder and comes back. The width survives
		// because column settings are kept per folder.
		List.Columns[0].Width = 123;
		Go("/*");
		Go("//SHELF");
		Assert.Equal(123, List.Columns[0].Width);
		// a filter on the first column through the header's menu
		Toggle("btnShowFilters");
		// Armed before the header menu click that shows the filter form. It fills the condition,
		// checks chkState and confirms.
		WhenShownOf("BaseFilterForm", f =>
		{
			f.Controls.Find("fldCondition", true)[0].Text = "quiet";
			((RadioButton)f.Controls.Find("chkState", true)[0]).Checked = true;
			((System.Windows.Forms.Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
		});
		// BuildHeaderMenu is private and is invoked for the first column. Its first entry opens
		// the filter form.
		var menu = (ContextMenuStrip)typeof(ExListView).GetMethod("BuildHeaderMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(List, new object[] { List.Columns[0] });
		menu.Items[0].PerformClick();
		Pump();
		Assert.Equal(new[] { "A quiet town" }, Texts);
		// the vertical view: one column per item
		var vertical = (ToolStripDropDownItem)bar.Items.Cast<ToolStripItem>().First(i => i.Text == "Vertical view");
		// The first entry of the Vertical view drop-down switches the renderer.
		vertical.DropDownItems[0].PerformClick();
		Pump();
		// The first column holds the attribute names, and each following column is one item.
		Assert.Equal(new[] { "Attributes/Items", "Notes on the engine", "A quiet town" }, List.Columns.Cast<ColumnHeader>().Select(c => c.Text).Take(3));
	}

	void Details()
	{
		// The same steps as in the renderer test: Details chosen from the "List view" drop-down.
		var list = (ToolStripDropDownItem)Strips(exp).First(t => t.Name == "RendererBar").Items.Cast<ToolStripItem>().First(i => i.Text == "List view");
		list.DropDownItems["Details"].PerformClick();
		Pump();
	}

	[Fact]
	public void TheEnumFilterListsTheLabelsAndKeepsTheChosenRows()
	{
		Open();
		Go("//SHELF");
		Details();
		Toggle("btnShowFilters");
		WhenShownOf("EnumFilterForm", f =>
		{
			var values = (CheckedListBox)f.Controls.Find("chklstValues", true)[0];
			// The form lists the enumeration's labels. Checking the first one, Novel, with
			// chkInclusive keeps only books of that genre.
			Assert.Equal(new[] { "Novel", "Poetry", "Essay" }, values.Items.Cast<string>());
			values.SetItemChecked(0, true);
			((RadioButton)f.Controls.Find("chkInclusive", true)[0]).Checked = true;
			((System.Windows.Forms.Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
		});
		// Columns["GENREENUM"] looks the column up by its Name, not by its header text.
		var menu = (ContextMenuStrip)typeof(ExListView).GetMethod("BuildHeaderMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(List, new object[] { List.Columns["GENREENUM"] });
		menu.Items[0].PerformClick();
		Pump();
		Assert.Equal(new[] { "A quiet town" }, Texts);
	}

	[Fact]
	public void TheColumnOrderIsKept()
	{
		Open();
		Go("//SHELF");
		Details();
		// Two columns are moved to the front before the window closes, so the reopened window
		// shows whether their order was kept.
		List.Columns["PUBLISHEDDATETIME"].DisplayIndex = 0;
		List.Columns["GENREENUM"].DisplayIndex = 1;
		exp.Close();
		Pump();
		// Reopens the explorer with the same button Open uses, without starting the workspace
		// again. exp must then be reassigned.
		Strips(main).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(b => b.Tag is DatabaseHandler && ((DatabaseHandler)b.Tag).Model.Name == "BOOKS").PerformClick();
		Pump();
		exp = main.MdiChildren.OfType<DBExplorer>().Last();
		Go("//SHELF");
		Details();
		Assert.Equal(new[] { 0, 1 }, new[] { List.Columns["PUBLISHEDDATETIME"].DisplayIndex, List.Columns["GENREENUM"].DisplayIndex });
	}

	[Fact]
	public void TheRightClickMenu()
	{
		// A SELECT trigger whose DESC should appear as its own context-menu entry is added to the
		// BOOKS model.
		Change("Models/BOOKS.xml", "<ACTION NAME=\"SHOW_NAME\"/>", "<ACTION NAME=\"SHOW_NAME\"/><TRIGGER EVENT=\"SELECT\" NAME=\"ASK\" DESC=\"Tell the name\" ACTION=\"SHOW_NAME\"/>");
		Open();
		Go("//SHELF");
		Select("A quiet town");
		string[] menu = exp.RendererContextMenu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
		Assert.Contains("Edit selected item", menu);
		Assert.Contains("Show the name", menu);
		Assert.Contains("Tell the name", menu);
		Answer("ItemProperties", DialogResult.Cancel);
		// The edit entry opens the properties dialog, which is cancelled.
		exp.RendererContextMenu.Items.Cast<ToolStripItem>().First(i => i.Text == "Edit selected item").PerformClick();
		Pump();
		// the tool's action runs on the selection, its wizard answered
		Answer("ActionWizard", DialogResult.OK);
		exp.RendererContextMenu.Items.Cast<ToolStripItem>().First(i => i.Text == "Show the name").PerformClick();
		// The newest entry in the static process list is the action just started.
		ActionProcess p = (ActionProcess)ActionProcess.Processes[ActionProcess.Processes.Count - 1];
		// Up to 50 pumps, about 5 s of sleep, for the process to complete.
		for (int i = 0; i < 50 && p.Status != ExecutionStatus.Completed; i++)
			Pump();
		Assert.Equal("Show the name \"A quiet town\"", p.ProcessTitle);
		Assert.Equal(ExecutionStatus.Completed, p.Status);
		// the select trigger's entry runs its action
		Answer("ActionWizard", DialogResult.OK);
		exp.RendererContextMenu.Items.Cast<ToolStripItem>().First(i => i.Text == "Tell the name").PerformClick();
		ActionProcess t = (ActionProcess)ActionProcess.Processes[ActionProcess.Processes.Count - 1];
		for (int i = 0; i < 50 && t.Status != ExecutionStatus.Completed; i++)
			Pump();
		// The trigger's entry started a process of its own.
		Assert.NotSame(p, t);
		Assert.Equal(ExecutionStatus.Completed, t.Status);
	}

	[Fact]
	public void TheRenderersParametersAreKeptInItsOwnProfileEntry()
	{
		Open();
		// The explorer's private rendering context is read through reflection.
		var cxt = (RendererContext)typeof(DBExplorer).GetField("RenderingContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(exp);
		var attr = new XmlDocument();
		attr.LoadXml("<ATTRIBUTE NAME=\"ROWS\" TYPE=\"STR\" DESC=\"Rows\"/>");
		// A STR parameter named ROWS, built from an ATTRIBUTE element.
		Parameters.IParameter p = Parameters.ParametersManager.BuildParameter(attr.DocumentElement);
		p.Value = "12";
		cxt.SetUserConfig(new[] { p });
		// The value is stored under the renderer's name, "List view", as a Hashtable, and not at
		// the top level of the profile.
		Assert.False(main.UserProfileForRenderers.ContainsKey("ROWS"));
		Assert.Equal("12", ((Hashtable)main.UserProfileForRenderers["List view"])["ROWS"]);
		// a context with no form keeps them itself
		var own = new RendererContext(null);
		own.SetUserConfig(new[] { p });
		p.Value = "";
		own.GetUserConfig(new[] { p });
		Assert.Equal("12", p.Value);
	}

	[Fact]
	public void TheLayoutIsKept()
	{
		Open();
		// Hides the tree. After closing and reopening, the explorer still has it hidden.
		Toggle("btnShowTree");
		exp.Close();
		Pump();
		Strips(main).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(b => b.Tag is DatabaseHandler && ((DatabaseHandler)b.Tag).Model.Name == "BOOKS").PerformClick();
		Pump();
		exp = main.MdiChildren.OfType<DBExplorer>().Last();
		Assert.False(exp.TreeVisible);
	}

	[Fact]
	public void AnAbortedNewItemLeavesNoOpenOperation()
	{
		// A BEFCREATE trigger is added to the BOOKS model.
		Change("Models/BOOKS.xml", "<ACTION NAME=\"SHOW_NAME\"/>", "<ACTION NAME=\"SHOW_NAME\"/><TRIGGER EVENT=\"BEFCREATE\" NAME=\"ASK\" ACTION=\"SHOW_NAME\"/>");
		// An item definition with an empty NODENAME is inserted before the first QUERY element.
		Change("Models/BOOKS.xml", "<QUERY ", "<ITEM NODENAME=\"\" NAME=\"Blank\"/><QUERY ");
		Open();
		// Set after Open, on the profile object the workspace uses, so that the ASK trigger shows
		// its wizard.
		Get<UserProfile>("Profile").ToolsConfig["BOOKS"] = new Hashtable { { "ASK", "YES" } };
		Go("//SHELF");
		// the trigger's wizard cancelled vetoes the new item
		Answer("ItemProperties", DialogResult.OK);
		// Cancelling the wizard vetoes the new book before it is made.
		Answer("ActionWizard", DialogResult.Cancel);
		Button("BOOK").PerformClick();
		Pump();
		Assert.DoesNotContain("New book", Texts);
		Button("btnAddFolder").PerformClick();
		Pump();
		// The last undo step is the folder, so the vetoed book left none behind.
		Assert.Equal("Create folder", Get<ToolStripItem>("btnUndo").ToolTipText);
		// an item definition with no node name makes no item
		Strips(exp).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(b => b.Text == "Add a new Blank").PerformClick();
		Button("btnAddFolder").PerformClick();
		Pump();
		// The Blank entry made no item and left no undo step, so the folder is still the last
		// step.
		Assert.Equal("Create folder", Get<ToolStripItem>("btnUndo").ToolTipText);
	}

	[Fact]
	public void TheVerticalViewFollowsAnEditAndADelete()
	{
		Open();
		Go("//SHELF");
		ToolStrip bar = Strips(exp).First(t => t.Name == "RendererBar");
		((ToolStripDropDownItem)bar.Items.Cast<ToolStripItem>().First(i => i.Text == "Vertical view")).DropDownItems[0].PerformClick();
		Pump();
		// the first item sits in column 1
		Toggle("btnShowForm");
		// Column 1 holds the first item, and clicking its header selects that item for the inline
		// form.
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(1));
		All<TextBox>(All<ItemEditor>(exp).First()).First(t => t.Text == "Notes on the engine").Text = "Notes";
		All<System.Windows.Forms.Button>(exp).First(b => b.Text == "Apply changes").PerformClick();
		Pump();
		// The edited name shows in row 0, the attribute row of that item's column.
		Assert.Equal("Notes", List.Items[0].SubItems[1].Text);
		Answer("MessageBoxForm", DialogResult.Yes);
		Button("btnDeleteItem").PerformClick();
		Pump();
		// Deleting the item removes its column, so the next book moves into column 1.
		Assert.Equal(new[] { "Attributes/Items", "A quiet town" }, List.Columns.Cast<ColumnHeader>().Select(c => c.Text).Take(2));
		Assert.Equal("A quiet town", List.Items[0].SubItems[1].Text);
		// a new book's column, the last, selected and deleted, then a click on another column
		Answer("ItemProperties", DialogResult.OK);
		Button("BOOK").PerformClick();
		Pump();
		// The new book's column is the last one. It is selected and then deleted.
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(List.Columns.Count - 1));
		Answer("MessageBoxForm", DialogResult.Yes);
		Button("btnDeleteItem").PerformClick();
		Pump();
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(1));
		// The clicked column's cell is painted with the Highlight colour, so a column click after
		// the deletion still selects.
		Assert.Equal(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Highlight), List.Items[0].SubItems[1].BackColor);
	}

	[Fact]
	public void TheVerticalViewsSelectionIsDraggedAndEndsWithItsFolder()
	{
		Open();
		Go("//SHELF");
		Button("btnAddFolder").PerformClick();
		Pump();
		ToolStrip bar = Strips(exp).First(t => t.Name == "RendererBar");
		((ToolStripDropDownItem)bar.Items.Cast<ToolStripItem>().First(i => i.Text == "Vertical view")).DropDownItems[0].PerformClick();
		Pump();
		Toggle("btnShowForm");
		// the last column selected, then a click on a column of a folder of fewer items
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(List.Columns.Count - 1));
		Go("//FOLDER");
		// The folder has fewer items than the shelf's last column index. Pump rethrows any
		// exception raised by this click.
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(0));
		// a book's column selected: a row dragged carries the book (the explorer's handler, which would start the drag, set aside)
		Go("//SHELF");
		Raise(List, "OnColumnClick", new ColumnClickEventArgs(1));
		// The renderer held by the private rendering context.
		var renderer = ((RendererContext)typeof(DBExplorer).GetField("RenderingContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(exp)).renderer;
		ArrayList dragged = null;
		// Setting the private OnItemDrag delegate field replaces every handler, the explorer's
		// included, with one that records the dragged items.
		typeof(VerticalRenderer).GetField("OnItemDrag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(renderer, (IWorkspaceForm.DragDropEventHandler)((s, e) => dragged = e.Data.Items));
		List.Items[0].Selected = true;
		Raise(List, "OnItemDrag", new ItemDragEventArgs(MouseButtons.Left, List.Items[0]));
		// The row drag carries the book of the selected column, book 3, and not the row's
		// attribute.
		Assert.Equal(new[] { Node("//BOOK[@ID='3,BOOKS']") }, dragged.Cast<XmlNode>());
		// then another book shown: Apply changes edits the book shown
		Go("//BOOK[@NAME='A quiet town']");
		XmlNode edited = null;
		exp.ItemChanged += (s, e) => edited = e.NewItem;
		All<TextBox>(All<ItemEditor>(exp).First()).First(t => t.Text == "A quiet town").Text = "A town";
		All<System.Windows.Forms.Button>(exp).First(b => b.Text == "Apply changes").PerformClick();
		Pump();
		// Apply changes edits the book now shown, book 4.
		Assert.Same(Node("//BOOK[@ID='4,BOOKS']"), edited);
	}

	[Fact]
	public void TheModelsRendererReplacesTheShownOne()
	{
		// Every NAME="Shelf" in the model gets the renderer attribute.
		Change("Models/BOOKS.xml", "NAME=\"Shelf\"", "NAME=\"Shelf\" RENDERER=\"Vertical view\"");
		Open();
		Go("//SHELF");
		// Only one list exists, and its first column is the vertical view's attribute column.
		Assert.Equal("Attributes/Items", Assert.Single(All<ExListView>(exp)).Columns[0].Text);
	}

	[Fact]
	public void AnEditThroughALinkIsTheTargetsSources()
	{
		// An AFTEDIT trigger is added to the AUTHORS model, placed before the SHOW_NAME action.
		Change("Models/AUTHORS.xml", "<ACTION NAME=\"SHOW_NAME\"/>", "<TRIGGER EVENT=\"AFTEDIT\" NAME=\"ASK\" ACTION=\"SHOW_NAME\"/><ACTION NAME=\"SHOW_NAME\"/>");
		Open();
		Get<UserProfile>("Profile").ToolsConfig["AUTHORS"] = new Hashtable { { "ASK", "YES" } };
		Go("//BOOK[@NAME='A quiet town']");
		Select("Jane Doe");
		// the explorer tells the edited item as it was, and then the target's AFTEDIT trigger asks
		XmlNode before = null;
		// OldItem is the node as it was before the edit. The name asserted below shows it is the
		// link's target, AUTHOR.
		exp.ItemChanged += (s, e) => before = e.OldItem;
		bool asked = false;
		Answer("ItemProperties", DialogResult.OK);
		WhenShownOf("ActionWizard", f => { asked = true; f.DialogResult = DialogResult.Cancel; });
		Button("btnEditItem").PerformClick();
		Pump();
		// One data source per manager, keyed by manager name. Single throws if a manager has any
		// other number.
		var sources = Manager.DataManagers.Cast<DataManager>().ToDictionary(m => m.Name, m => m.Databases.Cast<DataSource>().Single());
		Assert.Equal("AUTHOR", before.Name);
		Assert.True(asked && sources["AUTHORS"].DataChanged);
		// Only the target's source is marked changed, not the source holding the link.
		Assert.False(sources["BOOKS"].DataChanged);
	}

	[Fact]
	public void AFolderWithoutAModelAndBackRebuildTheColumns()
	{
		// CRATE has no definition in the model, so it is shown with the generic columns.
		Change("Project/BOOKSDB.XML", "</SHELF>", "<CRATE NAME=\"Crate\" ID=\"7,BOOKS\"><BOOK NAME=\"Boxed\" ID=\"8,BOOKS\" GENRE=\"NOVEL\"/></CRATE></SHELF>");
		Open();
		Go("//SHELF");
		Details();
		Go("//CRATE");
		Assert.Equal(new[] { "Name", "Type", "Additional information" }, List.Columns.Cast<ColumnHeader>().Select(c => c.Text));
		Go("//SHELF");
		// Going back to the shelf restores the model's columns.
		Assert.Equal(new[] { "Title", "Type", "Genre" }, List.Columns.Cast<ColumnHeader>().Select(c => c.Text).Take(3));
		Assert.Contains("A quiet town", Texts);
	}

	[Fact]
	public void ACommentInTheDataIsNoItem()
	{
		// A comment node is inserted as the shelf's first child.
		Change("Project/BOOKSDB.XML", "<SHELF NAME=\"Shelf\" ID=\"2,BOOKS\">", "<SHELF NAME=\"Shelf\" ID=\"2,BOOKS\"><!-- shelved -->");
		Open();
		Go("//SHELF");
		// The list holds the same three books and no entry for the comment.
		Assert.Equal(new[] { "Notes on the engine", "A quiet town", "Novels" }, Texts);
	}

	// edits a book: its Author field's Browse, the recent choices the dialog shows, act on it
	string[] EditAuthor(string book, Action<Form> act)
	{
		// Stays null if the select dialog never appears.
		string[] recent = null;
		Select(book);
		WhenShownOf("ItemProperties", p =>
		{
			// Armed only once the properties dialog is showing, because the Browse click below
			// blocks in the select dialog's own loop.
			WhenShownOf("ItemSelectDialog", d =>
			{
				// The select dialog's single ListBox holds the recent choices.
				recent = All<ListBox>(d).Single().Items.Cast<string>().ToArray();
				act(d);
			});
			// The first button beside the dialog's single ListView, which is the field's Browse.
			// This click returns only after the select dialog closes, and then the properties
			// dialog is cancelled.
			All<ListView>(p).Single().Parent.Controls.OfType<System.Windows.Forms.Button>().First().PerformClick();
			p.DialogResult = DialogResult.Cancel;
		});
		Button("btnEditItem").PerformClick();
		Pump();
		return recent;
	}

	[Fact]
	public void TheAuthorFieldsRecentChoices_AreKeptFromOneEditToTheNext_AndToTheNextRun()
	{
		Open();
		Go("//SHELF");
		Assert.Empty(EditAuthor("Notes on the engine", d =>
		{
			TreeView tree = All<TreeView>(d).Single();
			// A node of the authors tree, the one whose path becomes the recent choice asserted
			// below.
			tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[1];
			All<System.Windows.Forms.Button>(d).Single(b => b.Name == "btnOK").PerformClick();
		}));
		// The choice is kept even though the properties dialog was cancelled after it.
		Assert.Equal(new[] { @"\\Authors\Writers\Jane Doe" }, EditAuthor("A quiet town", d => d.DialogResult = DialogResult.Cancel));
		// Closing the main window and opening again checks that the recent choices outlast the
		// run.
		main.Close();
		Open();
		Go("//SHELF");
		Assert.Equal(new[] { @"\\Authors\Writers\Jane Doe" }, EditAuthor("A quiet town", d => d.DialogResult = DialogResult.Cancel));
	}
}
