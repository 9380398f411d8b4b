/*
 * Records changes made to project data since a snapshot and can undo them. Each Baseline keeps an
 * XML document saved as <name>.xbl beside a same-named folder under the project path. Load, or
 * Create after a failed Load, must run before Activate, which hooks its handlers to the static
 * DataManager events so that each reported creation, edit or deletion is appended under a per-item
 * container in EVOLUTIONS. NotSavedItems holds the records added since the last Save and drives
 * the icon suffixes and attribute colors served back to DataManager. Parents chain back to the
 * root, and ComparedTo picks the ancestor that those marks are measured against.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace DataToolBox
{
public class Baseline : ToolInterfaces.IBaseline
{
	private string BLName;
	private string myDescription;
	private Baseline Parent;
	/// <summary>
	/// XML store of this baseline's records, read from and written to the .xbl file; it stays null
	/// until Load runs, and most members use it without a null check.
	/// </summary>
	private DataSource Evolutions;
	/// <summary>
	/// The EVOLUTIONS element; containers for items with no recorded ancestor are appended here.
	/// </summary>
	private XmlNode Root;
	/// <summary>
	/// True between Activate and Deactivate; while it is false the change handlers record nothing
	/// and a rename only changes the name.
	/// </summary>
	private bool IsActivated;
	private string ProjectPath;
	private string BLPath;
	private string XmlFile;
	/// <summary>
	/// Name of the ancestor that icon suffixes and attribute colors are measured against; null or
	/// the direct parent's name means only this baseline's own records count.
	/// </summary>
	private string ComparedTo;
	/// <summary>
	/// Evolution nodes and containers appended since the last Save; Save clears it, and it tells
	/// unsaved changes (&lt;NEW&gt;, pink) from saved ones (&lt;CURRENT&gt;, yellow).
	/// </summary>
	private ArrayList NotSavedItems;
	GeneralManager MyManager;
	/// <summary>
	/// Kept in fields so Deactivate can unsubscribe the same handlers that Activate added to the
	/// static events.
	/// </summary>
	private DataManager.CreationEventHandler OnCreation;
	private DataManager.EditEventHandler OnEdit;
	private DataManager.DeletionEventHandler OnDelete;
	private DataManager.GetImageEventHandler OnImageQuery;
	private DataManager.GetColorsEventHandler OnColorQuery;

	public delegate void BaselineEventHandler (Baseline BL, ToolInterfaces.BaselineEventArgs e);
	public event BaselineEventHandler BaselineChanged;
	/// <summary>
	/// Mirrors the STATE attribute after Load; Close sets it to Closed.
	/// </summary>
	public ToolInterfaces.BaselineState State;
	public Image Icon;

	public virtual string Name {
		set {
			string NewPath, NewXmlFile;
			string msg;
			
			// While active, the folder and the .xbl file are moved on disk; otherwise only the
			// name changes and Load later builds the paths from it.
			if (IsActivated) {
				// With ProjectPath P and value V2, NewPath is P\V2 and NewXmlFile is P\V2.xbl.
				NewPath = ProjectPath + "\\" + value;
				NewXmlFile = NewPath + "." + "xbl";
				try {
					Directory.Move(BLPath, NewPath);
					File.Move(XmlFile, NewXmlFile);
				}
				catch (IOException e) {
					// On a failed move the user is told and the setter returns, so BLName keeps
					// its old value.
					msg = System.String.Format("An error occured ({0}). Baseline can't be renamed. Maybe the new name is already in use.", e.Message);
					MessageBox.Show(msg, "Baseline Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}
				
				BLPath = NewPath;
				XmlFile = NewXmlFile;
				// The NAME attribute is kept equal to the new name before the evolutions source is
				// re-initialised on the moved .xbl path.
				Evolutions.Data.DocumentElement.Attributes["NAME"].Value = value;
				Evolutions.InitNewDataSource(XmlFile, null, null);
				// the data of this baseline moved with its folder
				foreach (DataManager dm in MyManager.DataManagers)
					foreach (DataSource ds in dm.Databases)
						if (ds.Baseline == this) ds.InitNewDataSource (BLPath + "\\" + System.IO.Path.GetFileName (ds.FileName), null, null);
			}
			BLName = value;
		}
		get { return BLName; }
	}

	public virtual string Description {
		set { myDescription = value; }
		get { return myDescription; }
	}

	public string Path {
		get { return BLPath; }
	}

	/// <summary>
	/// The value is not checked against the ancestor names; a name outside the chain makes suffix
	/// and color lookups recurse up to the root.
	/// </summary>
	public string Reference {
		set {
			ComparedTo = value;
			if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.ChangeReference, null));
		}

		get { return ComparedTo; }
	}

	public virtual ToolInterfaces.IBaseline ParentBaseline {
		get { return Parent; }
	}

	/// <summary>
	/// Setting the manager also sets it on every ancestor, recursively through Parent.
	/// </summary>
	public GeneralManager Manager {
		get { return MyManager; }
		set {
			MyManager = value;
			if (Parent != null) Parent.Manager = value;
		}
	}

	// Constructor
	public Baseline(string Name, Baseline Parent) {
		// Building on a parent loads or creates this baseline's .xbl under the parent's project
		// path, saves it and copies the parent's folder files, then makes the parent the
		// reference.
		BLName = Name; myDescription = ""; State = ToolInterfaces.BaselineState.Open;
		this.Parent = Parent; ComparedTo = null;
		Evolutions = null; BLPath = null;  MyManager = null; IsActivated = false;
		NotSavedItems = new ArrayList();
		if (Parent != null) { InheritFromBaseline (Parent); ComparedTo = Parent.Name; }
	}

	public Baseline(string Name) {
		// Leaves the baseline unloaded; Load must run before most members can be used.
		BLName = Name; myDescription = ""; State = ToolInterfaces.BaselineState.Open;
		Parent = null; Evolutions = null; BLPath = null; IsActivated = false;
		NotSavedItems = new ArrayList(); MyManager = null; ComparedTo = null;
	}

	/* Interface IBaseline */
	public virtual ToolInterfaces.IBaseline GetBaseline (ToolInterfaces.IDataManager Source, string BaselineName) {
		// The new baseline is returned whether or not Load found a document, because Load's result
		// is ignored.
		Baseline bl;
		
		bl = new Baseline (BaselineName);
		bl.Load (Source.ProjectPath);
		return bl;
	}

	public void Activate(GeneralManager gm) {
		XmlDocument d;
		
		// Does nothing before Load has set Evolutions or when already active, so Activate never
		// adds this baseline's handlers to the static events twice.
		if (Evolutions == null || IsActivated) return;

		IsActivated = true;
		// A null manager, as the undo helpers pass, only re-subscribes the handlers; a real one
		// also becomes the manager of this baseline and every ancestor, loads the project from
		// this baseline's folder and listens to changes in the evolutions document.
		if (gm != null) {
			MyManager = gm; if (Parent != null) Parent.Manager = gm;
			gm.LoadProject (BLPath);
			d = Evolutions.Data;
			d.NodeChanged += new XmlNodeChangedEventHandler (gm.XmlNodeEventHandler);
			d.NodeInserted += new XmlNodeChangedEventHandler (gm.XmlNodeEventHandler);
			d.NodeRemoved += new XmlNodeChangedEventHandler (gm.XmlNodeEventHandler);
		}

		OnColorQuery = new DataManager.GetColorsEventHandler (GetAttributesColor);
		OnCreation = new DataManager.CreationEventHandler (CreationHandler);
		OnDelete = new DataManager.DeletionEventHandler (DeletionHandler);
		OnEdit = new DataManager.EditEventHandler (EditHandler);
		OnImageQuery = new DataManager.GetImageEventHandler (GetImageKeySuffix);
		DataManager.OnItemAdded += OnCreation;
		DataManager.OnItemEdit += OnEdit;
		DataManager.OnItemDeleted += OnDelete;
		DataManager.QueryImageKeySuffix += OnImageQuery;
		DataManager.QueryAttributesColor += OnColorQuery;
		// Open is raised on every activation that gets this far, including the re-activations
		// after an undo.
		if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.Open, null));
	}

	/// <summary>
	/// Unsubscribes only from the static DataManager events; the evolutions document handlers added
	/// by Activate stay attached.
	/// </summary>
	public void Deactivate() {
		if (IsActivated) {
			DataManager.OnItemAdded -= OnCreation;
			DataManager.OnItemEdit -= OnEdit;
			DataManager.OnItemDeleted -= OnDelete;
			DataManager.QueryImageKeySuffix -= OnImageQuery;
			DataManager.QueryAttributesColor -= OnColorQuery;
			IsActivated = false;
		}
	}

	/// <summary>
	/// Records a new child under the container of its parent item, creating that container first if
	/// the parent had no records yet. Both the record and the container go into NotSavedItems, so
	/// the parent shows as unsaved.
	/// </summary>
	public void CreationHandler (XmlNode Item) {
		XmlNode Container = null;
		
		if (!IsActivated) return;
		Container = Evolutions.GetNodeById(Item.ParentNode.Attributes["ID"].Value);
		if (Container == null) Container = AddNewItem (Item.ParentNode);
		NotSavedItems.Add (Container.AppendChild (new NodeCreation (Evolutions.Data, Item)));
		NotSavedItems.Add (Container);
		if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.AddChild, Item.ParentNode));
	}

	public void EditHandler (XmlNode OldItem, XmlNode NewItem) {
		XmlNode Container = null;
		
		if (!IsActivated) return;
		// Unlike creation, the container is keyed by the edited item itself, and only the edit
		// record is marked unsaved.
		Container = Evolutions.GetNodeById (OldItem.Attributes["ID"].Value);
		if (Container == null) Container = AddNewItem (OldItem);
		NotSavedItems.Add (Container.AppendChild (new NodeEdit (Evolutions.Data, OldItem, NewItem)));
		if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.Edit, OldItem));
	}

	public void DeletionHandler (XmlNode Item, XmlNode RootItem) {
		XmlNode Container = null;

		if (!IsActivated) return;
		Container = null;
		// A deleted item with a parent is recorded under the parent's container; a parentless one
		// goes straight under the document element.
		if (Item.ParentNode != null) {
			Container = Evolutions.GetNodeById (Item.ParentNode.Attributes["ID"].Value);
			if (Container == null) Container = AddNewItem (Item.ParentNode);
		}
		else Container = Evolutions.Data.DocumentElement;
		NotSavedItems.Add (Container.AppendChild (new NodeDeletion (Evolutions.Data, Item, RootItem)));
		NotSavedItems.Add (Container);
		// Receives Item.ParentNode, which is null for a parentless item.
		if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.DeleteChild, Item.ParentNode));
	}

	public void InitImageLists (DataManager dm) {
		// Adds the marked variants to both icon lists of the data manager.
		InitializeImageList (dm.SmallIcons);
		InitializeImageList (dm.BigIcons);
	}

	/// <summary>
	/// Returns the icon key suffix for an item: one of &lt;BL&gt;, &lt;CURRENT&gt; or &lt;NEW&gt;,
	/// or null for a null item. These match the image keys that InitializeImageList adds.
	/// </summary>
	public string GetImageKeySuffix (XmlNode Item) {
		string res;
		string IType;
		XmlNode Evol;
		
		IType = null; res = null;
		if (Item != null)  {
			res = Item.Name;
			// When the reference lies further back than the direct parent, the parent is asked
			// first with the same reference, recursing until reaching the parent named by
			// ComparedTo or the root.
			if (ComparedTo != null && Parent != null && ComparedTo != Parent.Name) {
				Parent.ComparedTo = ComparedTo;
				res = Parent.GetImageKeySuffix (Item);
			}
			Evol = null;
			if (Item.Attributes["ID"] != null) Evol = Evolutions.GetNodeById (Item.Attributes["ID"].Value);
			// An item with a container here is <NEW> while any record for it is unsaved and
			// <CURRENT> once saved.
			if (Evol != null) IType = (AreAllChangesSaved (Item)) ? "<CURRENT>" : "<NEW>";
			else IType = "<BL>";
			if (IType == "<NEW>" || IType == "<CURRENT>") res = IType;
			else {
				// Otherwise an ancestor's answer survives only if it was <CURRENT>; an ancestor's
				// <NEW> becomes <BL>, and so does an unasked item's name, which cannot hold angle
				// brackets. Example: with reference G and chain this→P→G, a saved change in P
				// makes P answer <CURRENT>, which is kept here.
				if (res.Contains ("<CURRENT>")) res = "<CURRENT>";
				else res = "<BL>";
			}
		}
		return res;
	}

	/// <summary>
	/// Returns all records kept for the item, or null if it has none; the item must carry an ID
	/// attribute.
	/// </summary>
	public XmlNodeList GetItemEvolutions (XmlNode Item) {
		XmlNode Container = null;

		Container = Evolutions.GetNodeById (Item.Attributes["ID"].Value);
		if (Container != null) return Container.ChildNodes;
		else return null;
	}

	/// <summary>
	/// Reads the DATE attribute of the item's container, or null when either one is missing.
	/// </summary>
	public string GetItemCreationDate (XmlNode Item) {
		XmlNode Evol = null;
		
		Evol = Evolutions.GetNodeById (Item.Attributes["ID"].Value);
		if (Evol != null && Evol.Attributes["DATE"] != null) return Evol.Attributes["DATE"].Value;
		return null;
	}

	/// <summary>
	/// Asks for the successor's properties on an empty Baseline. On OK, this baseline is marked
	/// closed with a CLOSED_ON timestamp, saved, announced, deactivated and then made the
	/// successor's parent, which copies its folder files. Cancel returns null and leaves this
	/// baseline untouched.
	/// </summary>
	public Baseline Close() {
		Baseline res = null;
		XmlAttribute Att;
		BaselineProp f = null;

		Att = null;
		res = new Baseline ("");
		f = new BaselineProp (res);
		if (f.ShowDialog () == DialogResult.OK) {
			State = ToolInterfaces.BaselineState.Closed;
			if (Evolutions != null) {
				Evolutions.Data.DocumentElement.Attributes["STATE"].Value = "CLOSED";
				Att = Evolutions.Data.CreateAttribute ("CLOSED_ON");
				// Written in the current culture's date format.
				Att.Value = DateTime.Now.ToString ();
				Evolutions.Data.DocumentElement.Attributes.Append (Att);
			}
			Save ();
			if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs(ToolInterfaces.BaselineEventType.Close, null));
			Deactivate ();
			// The successor takes its project path from this baseline, so this one must have been
			// loaded.
			res.InheritFromBaseline (this);
		}
		else { res = null; }
		f.Dispose();
		return res;
	}

	/// <summary>
	/// Undoes one record after asking the user, returning false when the user declines or a
	/// creation was already followed by its deletion. An ATTRIBUTE reverts that attribute and drops
	/// later edits of it, a CREATION removes the created item and its records, and a DELETION
	/// re-adds the item.
	/// </summary>
	public bool CancelEvolution (XmlNode evol) {
		XmlNode Cur = null, Item;
		DialogResult msgres;
		IEnumerator evolution;
		XmlNode Attribute = null;
		bool found;
		XmlNodeList evolutions;

		Cur = null; Item = null; Attribute = null; evolutions = null;
		Cur = evol.ParentNode;
		if (evol.Name == "ATTRIBUTE") {
			// Later edits are searched among the attribute's own siblings when it sits in a
			// CREATION, otherwise among the siblings of its EDIT node. The break leaves only the
			// inner loop, so the outer walk continues after a match.
			found = false;
			// Determine if edited attribute has been changed more than one time
			if (Cur.Name == "CREATION") Item = evol.NextSibling;
			else Item = Cur.NextSibling;
			while (Item != null) {
				if (Item.Name == "EDIT") {
					evolution = Item.ChildNodes.GetEnumerator ();
					while (evolution.MoveNext ()) {
						Attribute = (XmlNode)evolution.Current;
						if (Attribute.Attributes["NAME"].Value == evol.Attributes["NAME"].Value) {
							found = true;
							break;
						}
					}
				}
				Item = Item.NextSibling;
			}
			if (found) {
				msgres = MessageBox.Show ("The same attribute has changed at least once after that evolution. These changes must be removed too. Continue ?", "Cancel an edition", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (msgres == DialogResult.No) return false;
			} 
			// Runs whether or not a later edit was found, once the user has agreed.
			RestoreAttributeValue (evol.ParentNode, evol);
		}
		if (evol.Name == "CREATION") {
			Item = evol.NextSibling;
			while (Item != null) {
				// Only later siblings are checked, for a DELETION with the same ID.
				if (Item.Name == "DELETION" && Item.Attributes["ID"].Value == evol.Attributes["ID"].Value) {
					MessageBox.Show ("This item has already been deleted. It is useless to cancel this creation.", "Cancel a creation", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					return false;
				}
				Item = Item.NextSibling;
			}
			msgres = MessageBox.Show ("All the evolutions that depend on this creation will be removed too. Continue ?", "Cancel a creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (msgres == DialogResult.Yes) DeleteItem (evol);
			else return false;
		}
		if (evol.Name == "DELETION") {
			msgres = DialogResult.No;
			// The query begins with //, so it searches the whole evolutions document for linked
			// deletions, not just this record's subtree.
			evolutions = evol.SelectNodes ("//DELETION[@LINKTO='" + evol.Attributes["ID"].Value + "']");
			if (evolutions.Count > 0) msgres = MessageBox.Show ("Children have been deleted with this operation. Do you want to restore them too ?", "Cancel a deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			// Children are restored only on an explicit Yes; with no linked deletions no question
			// is asked and msgres stays No.
			RestoreItem (evol, msgres == DialogResult.Yes);
		}
		// Dropped from the unsaved list so that it no longer marks the item.
		if (NotSavedItems.Contains (evol)) NotSavedItems.Remove (evol);
		return true;
	}

	/// <summary>
	/// Only picks a name: the returned baseline is unloaded, and null means the dialog was
	/// cancelled.
	/// </summary>
	public static Baseline SelectBaselineFile (string InitDir) {
		OpenFileDialog f;
		// Joined into "Baseline (*.xbl)|*.xbl|All files (*.*)|*.*".
		string[] ext = {"Baseline (*.", "xbl", ")|*.", "xbl", "|All files (*.*)|*.*"};
		FileInfo inf;
		string name;
		Baseline tmp = null;

		f = null; inf = null; name = null; tmp = null;
		f = new OpenFileDialog ();
		f.CheckFileExists = true;
		f.DefaultExt = "xbl";
		f.Filter = ext[0] + ext[1] + ext[2] + ext[3] + ext[4];
		f.FilterIndex = 1;
		f.Title = "Open a Baseline";
		f.Multiselect = false;
		f.FileName = "";
		f.InitialDirectory = InitDir;
		if (f.ShowDialog () == DialogResult.OK) {
			inf = new FileInfo (f.FileName);
			// The last four characters are cut whatever the extension: V2.xbl gives V2, and
			// data.xml picked through All files gives data.
			name = inf.Name.Substring (0, inf.Name.Length-4);
			tmp = new Baseline (name);
		}
		return tmp;
	}

	/// <summary>
	/// Sets the paths from the project path and the name, replaces the evolutions source, and reads
	/// the description, state, EVOLUTIONS and parent from it. Returns false when the file yields no
	/// document element, leaving Evolutions set so that Create can fill it.
	/// </summary>
	public bool Load (string ProjectPath) {
		string InheritedFrom;
		XmlNode Node = null;
		IDisposable disp;

		InheritedFrom = null;
		this.ProjectPath = ProjectPath;
		BLPath = ProjectPath + "\\" + BLName;
		XmlFile = BLPath + "." + "xbl";
		if (Evolutions != null) {
			disp = Evolutions as IDisposable;
			if (disp != null) disp.Dispose ();
		}
		Evolutions = new DataSource (XmlFile);
		if (Evolutions.Data.DocumentElement == null) return false;
		// The NAME attribute is overwritten in memory with the file's name, so a renamed file
		// stays consistent.
		Evolutions.Data.DocumentElement.Attributes["NAME"].Value = BLName;
		Node = Evolutions.GetNodeByName ("DESCRIPTION");
		if (Node != null) myDescription = Node.InnerText;
		// Any STATE other than OPEN counts as closed.
		State = (Evolutions.Data.DocumentElement.Attributes["STATE"].Value == "OPEN") ? ToolInterfaces.BaselineState.Open : ToolInterfaces.BaselineState.Closed;
		Root = Evolutions.GetNodeByName ("EVOLUTIONS");
		InheritedFrom = Evolutions.Data.DocumentElement.Attributes["PARENT"].Value;
		// Each ancestor is loaded as a new object from the same project path, recursively up to
		// the root, replacing any parent passed in earlier. The parent is kept even if its load
		// fails, but it becomes the reference only when the load succeeds.
		if (!String.IsNullOrEmpty (InheritedFrom)) {
			Parent = new Baseline(InheritedFrom);
			if (Parent.Load(this.ProjectPath)) ComparedTo = InheritedFrom;
		}
		return true;
	}

	/// <summary>
	/// Needs Evolutions from a prior Load. Builds a fresh document in memory (BASELINE with the
	/// escaped name, OPEN state and an empty PARENT, holding DESCRIPTION and an empty EVOLUTIONS)
	/// and creates the folder; nothing is written until Save.
	/// </summary>
	public void Create() {
		XmlNode Description = null;

		if (!Directory.Exists (BLPath)) Directory.CreateDirectory (BLPath);
		Evolutions.Data.LoadXml ("<BASELINE NAME='" + System.Security.SecurityElement.Escape (BLName) + "' STATE='OPEN' PARENT=''>\n</BASELINE>");
		Description = Evolutions.Data.CreateElement ("DESCRIPTION");
		Description.InnerText = myDescription;
		Evolutions.Data.DocumentElement.AppendChild (Description);
		
		Root = Evolutions.Data.CreateElement("EVOLUTIONS");
		Evolutions.Data.DocumentElement.AppendChild(Root);
		if (Parent != null) Evolutions.Data.DocumentElement.Attributes["PARENT"].Value = Parent.BLName;
	}

	public void Save() {
		XmlNode desc = null;

		// Without a loaded document, nothing is written and no event is raised.
		if (Evolutions != null) {
			desc = Evolutions.GetNodeByName ("DESCRIPTION");
			if (desc != null) desc.InnerText = myDescription;
			Evolutions.WriteDataToDisk();
			// Clearing turns item icons from <NEW> to <CURRENT> and pink attributes to yellow.
			NotSavedItems.Clear();
			if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs(ToolInterfaces.BaselineEventType.Save, null));
		}
	}

	public bool HasParent() {
		if (Parent == null) return false;
		return true;
	}

	/// <summary>
	/// For each image the list held on entry, adds three copies keyed by its key plus &lt;BL&gt;,
	/// &lt;CURRENT&gt; and &lt;NEW&gt;, marked with a green, yellow or red corner triangle.
	/// </summary>
	public static void InitializeImageList (ImageList list) {
		Image img;
		int i, count;
		Graphics g;
		Point[] triangle = null;
		Image curimg;

		curimg = null; img = null; g = null;
		if (list == null) return;
		// Example for 16x16 icons: the points (8,16), (16,8) and (16,16) give the lower-right
		// corner.
		triangle = new Point[3] { new Point(Math.Max(list.ImageSize.Height, list.ImageSize.Width)/2, list.ImageSize.Height), new Point(list.ImageSize.Width, Math.Max(list.ImageSize.Height, list.ImageSize.Width)/2), new Point(list.ImageSize.Width, list.ImageSize.Height) };
		// Counted before the loop so that the copies appended during it are not marked again; they
		// go after the originals, so Keys[i] still names original image i.
		count = list.Images.Count;
		for (i = 0; i < count; i++) {
			curimg = list.Images[i];
			img = (Image)curimg.Clone ();
			g = Graphics.FromImage (img);
			g.FillPolygon (Brushes.Green, triangle);
			list.Images.Add (list.Images.Keys[i] + "<BL>", img);
			img = (Image)curimg.Clone ();
			g = Graphics.FromImage (img);
			g.FillPolygon (Brushes.Yellow, triangle);
			list.Images.Add (list.Images.Keys[i] + "<CURRENT>", img);
			img = (Image)curimg.Clone ();
			g = Graphics.FromImage (img);
			g.FillPolygon (Brushes.Red, triangle);				
			list.Images.Add (list.Images.Keys[i] + "<NEW>", img);
		}
	}

	#region	Private Methods

	/// <summary>
	/// Returns false when any unsaved node belongs to the item. A node's owner is its own ID, or,
	/// for a node without one, its parent's ID unless the parent is the document. Example: an
	/// unsaved node without an ID under container 42 makes item 42 unsaved.
	/// </summary>
	public bool AreAllChangesSaved (XmlNode itm) {
		XmlNode evol;
		IEnumerator en;
		string itmid;

		en = null; evol = null; itmid = null;
		en = NotSavedItems.GetEnumerator ();
		while (en.MoveNext ()) {
			evol = (XmlNode)en.Current;
			if (evol.Attributes["ID"] != null) itmid = evol.Attributes["ID"].Value;
			else if (evol.ParentNode != null && evol.ParentNode != Evolutions.Data) itmid = evol.ParentNode.Attributes["ID"].Value;
			if (itm.Attributes["ID"].Value == itmid) return false;
		}
		return true;
	}

	/// <summary>
	/// Maps attribute names to LightGreen (unchanged since the reference), LightYellow (saved
	/// change) or LightPink (unsaved change). Like GetImageKeySuffix, it starts from the ancestor's
	/// map when the reference lies further back, and otherwise from all of the item's attributes in
	/// green.
	/// </summary>
	public Hashtable GetAttributesColor (XmlNode itm) {
		Hashtable c;
		string attr;
		XmlNode evolution;
		XmlNode evol;
		IEnumerator evols;
		IEnumerator attributes;
		bool contained;
		XmlAttribute att;
		XmlNode current;
		XmlAttribute at;
		XmlAttribute at2;

		attr = null; current = null; c = null; evol = null; evols = null; attributes = null;
		att = null; at = null; at2 = null;
		if (itm != null) {
			if (ComparedTo != null && Parent != null && ComparedTo != Parent.Name) {
				Parent.ComparedTo = ComparedTo;
				c = Parent.GetAttributesColor (itm);
			}
			if (c == null) {
				c = new Hashtable ();
				attributes = itm.Attributes.GetEnumerator ();
				while (attributes.MoveNext ()) {
					at = (XmlAttribute)attributes.Current;
					c[at.Name] = Color.LightGreen;
				}
			}
			current = null;
			if (itm.Attributes["ID"] != null) current = Evolutions.GetNodeById (itm.Attributes["ID"].Value);
			// Items with no container here keep the inherited or green map.
			if (current == null) return c;
			// An unsaved container, which creation and deletion records leave on the parent,
			// paints every attribute pink.
			if (NotSavedItems.Contains (current)) {
				attributes = itm.Attributes.GetEnumerator ();
				while (attributes.MoveNext ()) {
					at2 = (XmlAttribute)attributes.Current;
					c[at2.Name] = Color.LightPink;
				}
			}
			else {
				// Otherwise the records apply in order: each attribute in an EDIT turns pink if
				// that edit is unsaved and yellow if saved, but a pink one stays pink. A nested
				// CREATION turns all the item's attributes yellow, pink ones included. Edited
				// names may add keys the item no longer has.
				evols = current.ChildNodes.GetEnumerator ();
				while (evols.MoveNext()) {
					evolution = (XmlNode)evols.Current;
					contained = NotSavedItems.Contains (evolution);
					if (evolution.Name == "EDIT") {
						attributes = evolution.ChildNodes.GetEnumerator ();
						while (attributes.MoveNext ()) {
							evol = (XmlNode)attributes.Current;
							attr = evol.Attributes["NAME"].Value;
							if (c[attr] != null) {
								if ((Color)c[attr] == Color.LightPink) {
									c[attr] = Color.LightPink;
									continue;
								}
							}
							if (contained == true) {
								c[attr] = Color.LightPink;
							}
							else {
								c[attr] = Color.LightYellow;
							}
						}
					} else if (evolution.Name == "CREATION") {
						attributes = itm.Attributes.GetEnumerator ();
						while (attributes.MoveNext ()) {
							att = (XmlAttribute)attributes.Current;
							c[att.Name] = Color.LightYellow;
						}
					}
				}
			}
		}
		return c;
	}

	/// <summary>
	/// Appends one entry per ancestor, nearest first, each tagged with its Baseline object.
	/// </summary>
	public void FillToolStripMenuWithParents(ToolStripItemCollection list) {
		ToolStripItem item = null;
		
		if (Parent == null) return;
		item = list.Add(Parent.BLName);
		item.Tag = Parent;
		Parent.FillToolStripMenuWithParents(list);
	}

	/// <summary>
	/// Loads or creates this baseline's document under the parent's project path and saves it, then
	/// copies each file of the parent's folder into this one. File.Copy without overwrite throws if
	/// a file of that name is already there.
	/// </summary>
	public void InheritFromBaseline (Baseline Parent) {
		string[] BLFiles;
		FileInfo Inf;

		BLFiles = null; Inf = null;
		this.Parent = Parent;
		if (Load(Parent.ProjectPath) == false) Create();
		Save(); // To be very secure
		BLFiles = Directory.GetFiles (Parent.BLPath);
		foreach (string CurFile in BLFiles) {
			Inf = new FileInfo(CurFile);
			File.Copy(CurFile, BLPath + "\\" + Inf.Name);
		}
	}

	/// <summary>
	/// Creates the container for an item with no records: a CREATION element holding the item's ID
	/// and its element name as MODEL. It nests under the container of the nearest ancestor item
	/// that has one, else under EVOLUTIONS, so the containers follow the data hierarchy.
	/// </summary>
	private XmlNode AddNewItem (XmlNode Item) {
		XmlNode Creation = null, Cur = null, Container = null;
		XmlAttribute Att = null;

		Creation = Evolutions.Data.CreateElement ("CREATION");
		Cur = Item.ParentNode; Container = null;
		while (Container == null && Cur != null) {
			if (Cur.Attributes != null && Cur.Attributes["ID"] != null) Container = Evolutions.GetNodeById (Cur.Attributes["ID"].Value);
			Cur = Cur.ParentNode;
		}
		if (Container == null) Root.AppendChild (Creation); else Container.AppendChild (Creation);
		Att = Evolutions.Data.CreateAttribute ("ID");
		Att.Value = Item.Attributes["ID"].Value;
		Creation.Attributes.Append (Att);
		Att = Evolutions.Data.CreateAttribute("MODEL");
		Att.Value = Item.Name;
		Creation.Attributes.Append (Att);
		return Creation;
	}
	
	/// <summary>
	/// Re-adds a deleted item to the live data under the item that owns the deletion's container,
	/// with attributes built from each record child's NAME and BEFORE plus its ID. Nothing happens
	/// without a data manager for the ID; without the owning item nothing is added and the record
	/// stays.
	/// </summary>
	private void RestoreItem (XmlNode Deletion, bool RestoreChildren) {
		XmlNode Cur, ItemContainer, Restored, Grand = null;
		XmlAttribute Att = null;
		DataManager Manager = null;
		IEnumerator Evolutions;
		XmlNode Next = null;
		XmlNode Father = null;
		
		Manager = MyManager.GetDataManagerByName (DataManager.GetItemManagerName (Deletion.Attributes["ID"].Value));
		if (Manager != null) {
			// Detached so that the re-insertion is not recorded as a new creation.
			Deactivate ();
			Restored = Manager.DB.Data.CreateElement (Deletion.Attributes["MODEL"].Value);
			ItemContainer = MyManager.GetNodeById (Deletion.ParentNode.Attributes["ID"].Value);
			if (ItemContainer != null) {
				Evolutions = Deletion.ChildNodes.GetEnumerator ();
				while (Evolutions.MoveNext ()) { Grand = (XmlNode)Evolutions.Current;
					Att = Manager.DB.Data.CreateAttribute (Grand.Attributes["NAME"].Value);
					Att.Value = Grand.Attributes["BEFORE"].Value;
					Restored.Attributes.Append (Att);
				}
				ItemContainer.AppendChild (Restored);
				Manager.GetSource (ItemContainer).DataChanged = true;
				Att = Manager.DB.Data.CreateAttribute ("ID");
				Att.Value = Deletion.Attributes["ID"].Value;
				Restored.Attributes.Append (Att);
				if (RestoreChildren) {
					// The deleted item's own container is found by ID across the whole document,
					// and its DELETION children are restored recursively, so their children come
					// back too.
					Father = Deletion.ParentNode.SelectSingleNode ("//CREATION[@ID='" + Deletion.Attributes["ID"].Value + "']");
					if (Father != null) {
						Cur = Father.FirstChild;
						while (Cur != null) {
							// Taken before the recursive call, which removes Cur from the tree.
							Next = Cur.NextSibling;
							if (Cur.Name == "DELETION") RestoreItem (Cur, true);
							Cur = Next;
						}
					}
				}
			}
			Grand = Deletion.ParentNode;
			if (ItemContainer != null) Grand.RemoveChild (Deletion);
			if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.UndeleteChild, ItemContainer));
			Activate (null);
		}
	}

	/// <summary>
	/// Removes the live item that a CREATION record made, through its data manager, then drops the
	/// record with everything nested in it. If the item no longer exists, nothing changes.
	/// </summary>
	private void DeleteItem (XmlNode Creation) {
		XmlNode Item = null;
		DataManager Manager;
		XmlNode Grand;
		XmlNode Container = null;

		Manager = null; Grand = null;
		Item = MyManager.GetNodeById (Creation.Attributes["ID"].Value);
		if (Item != null) {
			Container = Item.ParentNode;
			// Detached so that the removal is not recorded as a deletion.
			Deactivate ();
			Manager = MyManager.GetItemSource (Item);
			if (Manager != null) Manager.DeleteItem (Item);
			Grand = Creation.ParentNode;
			Grand.RemoveChild (Creation);
			if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs (ToolInterfaces.BaselineEventType.DeleteChild, Container));
			Activate (null);
		}
	}
	
	/// <summary>
	/// Sets the attribute of the item owning Edit's container back to its BEFORE value and removes
	/// that attribute from every later EDIT sibling. It then removes the record, and the EDIT too
	/// if it becomes empty; handlers stay detached throughout, so none of these writes is recorded.
	/// </summary>
	private void RestoreAttributeValue (XmlNode Edit, XmlNode attr) {
		XmlNode Cur, Item = null;
		int i;
		XmlNodeList nodes;
		XmlNode deletedNode = null;

		Cur = null; nodes = null;
		Deactivate ();
		Item = MyManager.GetNodeById (Edit.ParentNode.Attributes["ID"].Value);
		if (Item != null) Item.Attributes[attr.Attributes["NAME"].Value].Value = attr.Attributes["BEFORE"].Value;
		if (Item != null) MyManager.GetItemSource (Item).GetSource (Item).DataChanged = true;
		Cur = Edit.NextSibling;
		while (Cur != null) {
			if (Cur.Name == "EDIT") {
				nodes = Cur.SelectNodes ("ATTRIBUTE[@NAME='" + attr.Attributes["NAME"].Value + "']");
				if (nodes.Count > 0) {
					for (i = 0; i < nodes.Count; i++) {
						deletedNode = nodes[i];
						Cur.RemoveChild(deletedNode);
					}
				}
			}
			Cur = Cur.NextSibling;
		}
		Edit.RemoveChild (attr);
		if (!Edit.HasChildNodes) Edit.ParentNode.RemoveChild (Edit);
		Activate (null);
		// told once active again, so the item is shown with its marks
		if (BaselineChanged != null) BaselineChanged (this, new ToolInterfaces.BaselineEventArgs(ToolInterfaces.BaselineEventType.Edit, Item));
	}
	#endregion
}
}
