using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using DataToolBox;
using LogManager;
using Parameters;

namespace ItemTypeHandler
{
	public class Parameter : BaseParameter
	{
		#region Variables definition
		private XmlDocument? itm;
		private TableLayoutPanel pnl;
		private ListView lst;
		private Button btnBrowse, btnOpen, btnRemove;
		private ItemSelectDialog dlg;
		private IParameter[] ConfigSet; //Array of IParameter
		private ItemTypePrefsHandler.ParameterUserPrefs myUserPrefs;
		private ToolInterfaces.IWorkspace wrkspc;
		private string myVal;
		//String definitions
		private string? defDB, defPath;
		private string? display_str;
		//bool variables
		private bool multiselect;
		private Parameters.StringHandler myhdl;
		#endregion

		//Event handlers making up the contextual menu
		private void BrowseClick(Object sender, EventArgs e)
		{ //Search for things connected to this part
			XmlNode? n = null;
			XmlNode[]? children;
			DataManager? m = null;
			ListViewItem? lvi = null;
			dlg.DefaultDatabase = defDB;
			dlg.DefaultPath = defPath;
			dlg.MultiSelect = multiselect;
			DialogResult res = dlg.ShowDialog();
			if (res == DialogResult.OK)
			{ //save the selections in this parameter
				if (multiselect == false)
				{ //erase all existing items in the list
					lst.Items.Clear();
				}
				children = dlg.Items;
				foreach (XmlNode node in children)
				{ //add each selected item to the list box
					n = node;
					if (m == null)
					{ //get the icons to display and build the list view item
						m = (DataManager)WorkspaceDef.DataManager.GetModel(n);
						lst.LargeImageList = m.LargeIcons;
						lst.SmallImageList = m.Icons;
					}
					if (m != null)
					{ //Add the item woith the correct icon
						lvi = lst.Items.Add(DataManager.GetFullPath(n), m.GetItemImageKey(n));
					}
					else
					{
						lvi = lst.Items.Add(DataManager.GetFullPath(n));
					}
					lvi.Tag = n;
				}
				myVal = ListToStr();
				myField.Text = myVal;
				//Check the buttons
				if (lst.Items.Count > 0)
				{
					btnOpen.Enabled = (multiselect == false);
					btnRemove.Enabled = true;
				}
				else
				{
					btnOpen.Enabled = false;
					btnRemove.Enabled = false;
				}
				//save the history of selections
				String? s = null;
				XmlNode[]? sellist = dlg.RecentSelections;
				if (sellist != null)
				{
					foreach (XmlNode thisSel in sellist)
					{ //pick up all the items and save them
						if (String.IsNullOrEmpty(s))
						{
							s += thisSel.Attributes["ID"].Value;
						}
						else
						{
							s += ";" + thisSel.Attributes["ID"].Value;
						}
					}
				}
				//Save it all in the user preferences
				myUserPrefs.myRecentList = s;
			}
		}//eof event handler method BrowseClick

		private void OpenClick(Object sender, EventArgs e)
		{
			XmlNode? node;
			ListViewItem lvi;
			//Get the item selected
			if (multiselect == true)
			{
				lvi = lst.SelectedItems[0];
			}
			else
			{
				lvi = lst.Items[0];
			}
			node = (XmlNode?)lvi.Tag;
			wrkspc.ShowItem(node);
		}//eof OpenClick method

		private void RemoveClick(Object sender, EventArgs e)
		{ //Remove a or all items from the list
			int i;
			if (multiselect == true)
			{
				i = lst.Items.Count - 1;
				while (i >= 0)
				{
					ListViewItem lvi = lst.Items[i];
					if (lvi.Selected == true)
					{ //remove this one as it was selected
						lst.Items.RemoveAt(i);
					}
					i -= 1;
				}
				//the selected items are gone, none is left selected
				btnOpen.Enabled = false;
				btnRemove.Enabled = false;
			}
			else
			{
				lst.Items.Clear();
				btnOpen.Enabled = false;
				btnRemove.Enabled = false;
			}
			myVal = ListToStr();
			myField.Text = myVal;
		}//eof RemoveClick event handler

		private void SelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
		{ //Buttons on and off depending on if any items are selected
			switch (lst.SelectedItems.Count)
			{
				case 0: //nothing is selected - turn buttons off
					if (multiselect == false && lst.Items.Count > 0)
					{ //force the first item to be selected
						btnOpen.Enabled = true;
					}
					else
					{
						btnOpen.Enabled = false;
					}
					if (multiselect == false)
					{ //have to have one item selected
						btnRemove.Enabled = true;
					}
					else
					{
						btnRemove.Enabled = false;
					}
					btnBrowse.Enabled = true;
					break;
				case 1: //One item is selected
					btnOpen.Enabled = true;
					btnRemove.Enabled = true;
					btnBrowse.Enabled = true;
					break;
				default: //more than one is selected
					btnOpen.Enabled = false;
					btnRemove.Enabled = true;
					break;
			}
		}//eof SelChanged method


		private string? ListToStr()
		{ //Make a delimited string out of the node ids
			string? t = null;
			XmlNode n;
			ListViewItem? item;
			foreach (Object o in lst.Items)
			{
				item = (ListViewItem)o;
				n = (XmlNode)item.Tag;
				if (String.IsNullOrEmpty(t))
				{
					t = n.Attributes["ID"].Value;
				}
				else
				{
					t += ";" + n.Attributes["ID"].Value;
				}
			}
			return t;
		}//eof ListToStr

		private string? StringMaker(string val)
		{
			Value = val;
			return display_str;
		}
		public Parameter()
		{ //Constructor
		  //string containing the display items
			System.Resources.ResourceManager rsrcMgr = new System.Resources.ResourceManager(typeof(ItemSelectDialog));
			//Initial values
			myVal = null;
			//Build the panel to Display the Value
			pnl = new TableLayoutPanel();
			pnl.ColumnCount = 2; pnl.RowCount = 4;
			pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			pnl.RowStyles.Add(new RowStyle(SizeType.Percent, 10));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			pnl.Tag = this;
			pnl.Padding = new Padding(1);
			//create the items to put on it
			lst = new ListView();
			lst.View = View.SmallIcon;
			lst.Dock = DockStyle.Fill;
			lst.FullRowSelect = true;
			lst.Columns.Add("Name", 200);
			lst.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(SelectionChanged);
			//Create the selection dialog
			dlg = new ItemSelectDialog();
			btnBrowse = new Button();
			btnBrowse.Click += new EventHandler(BrowseClick);
			btnBrowse.Width = 30; btnBrowse.Height = 30; btnBrowse.BackgroundImageLayout = ImageLayout.Stretch;
			btnBrowse.BackgroundImage = (System.Drawing.Image)(rsrcMgr.GetObject("add"));
			btnOpen = new Button();
			btnOpen.Click += new EventHandler(OpenClick);
			btnOpen.Width = 30; btnOpen.Height = 30; btnOpen.Enabled = false;
			btnOpen.BackgroundImage = (System.Drawing.Image)(rsrcMgr.GetObject("open"));
			btnOpen.BackgroundImageLayout = ImageLayout.Stretch;
			btnRemove = new Button();
			btnRemove.Click += new EventHandler(RemoveClick);
			btnRemove.Width = 30; btnRemove.Height = 30; btnRemove.Enabled = false;
			btnRemove.BackgroundImage = (System.Drawing.Image)(rsrcMgr.GetObject("remove"));
			btnRemove.BackgroundImageLayout = ImageLayout.Stretch;
			//User Configuration stuff
			myUserPrefs = new ItemTypePrefsHandler.ParameterUserPrefs("");
			ConfigSet = new IParameter[1];
			ConfigSet[0] = new BaseParameter(); //this examples has no user prefs
												//Assemble all the values into their places
			pnl.Controls.Add(lst, 0, 0);
			pnl.Controls.Add(btnBrowse, 1, 0);
			pnl.Controls.Add(btnRemove, 1, 1);
			pnl.Controls.Add(btnOpen, 1, 2);
			pnl.SetRowSpan(lst, 4); pnl.AutoSize = false;
			wrkspc = WorkspaceDef.Workspace;
			multiselect = true;
			defDB = null;
			defPath = null;
			myhdl = StringMaker; 
		}//eof constructor

		// Base class interface include members, Parameters and Subrscribers receive these on load
		// before being made visible
		public override object UserSettings
		{ //handle the user preferences
			get { return myUserPrefs; }
			set
			{
				string[]? strArray;
				XmlNode? n;
				XmlNode[] defaults;
				int index;
				myUserPrefs = (ItemTypePrefsHandler.ParameterUserPrefs)value;
				//load in whatever was saved in the preferences XML file
				if (myUserPrefs != null && String.IsNullOrEmpty(myUserPrefs.myRecentList) == false)
				{ //build an array of nodes saved as the recent selections by breaking up the string
					strArray = myUserPrefs.myRecentList.Split(';');
					if (strArray != null)
					{
						index = 0;
						defaults = new XmlNode[strArray.Length];
						foreach (string token in strArray)
						{
							n = WorkspaceDef.DataManager.GetNodeById(token);
							if (n != null)
							{
								defaults[index] = n;
								index++;
							}
						}//end all items
						if (index > 0)
						{ //finish making the array and hand it to the dialog
							Array.Resize(ref defaults, index);
							dlg.RecentSelections = defaults;
						}
					}
				}
			}
		}//eof user properties property

		public XmlDocument? XmlData
		{ //allows for a nested parameter to have its data
			get { return (itm); }
			set { itm = value; }
		}//eof XmlData property

		public override System.Windows.Forms.Control FormControl
		{ //returns the Windows form panel control that represents its own GUI
			get { return (pnl); }
		}//eof GUI control property

		public override bool DisplayOnly
		{ //Show only (non editable - really a toggle)
			get
			{
				return (btnBrowse.Visible == false) ? true : false;
			}
			set
			{
				btnBrowse.Visible = (value == false) ? true : false;
				btnRemove.Visible = (value == false) ? true : false;
			}
		}//eof ReadOnly Getter and Setter methods

		public override ToolTip? Tip
		{ //overriding the default setter so that we can add our tips to the widgets used in this Parameter
			set
			{ //call the original
				myTip = value;
				if (value != null)
				{ //we can add our tips
					myTip!.SetToolTip(btnBrowse, "Open the selection dialog to browse the database and select items");
					myTip!.SetToolTip(btnOpen, "Show the selected item in a new database explorer window");
					myTip!.SetToolTip(btnRemove, "Remove the selected items from the list");
				}
			}
		}//eof SetTip property

		public override string? Value
		{ //Override the base class definition of this property
			get { return myVal; }
			set
			{ //set the whole thing as they were assigned
				XmlNode? n = null;
				DataManager? m = null;
				string? name = null;
				string[]? t = null;
				ListViewItem? lvi;
				lst.Items.Clear();
				display_str = null;
				if (String.IsNullOrEmpty(value) == false)
				{ //treat the string as a semicolon delimited string to work on
					t = value.Split(';');
					if (t != null && t.Length > 0)
					{
						foreach (string token in t)
						{ //Add a new item every time the semicolon is encountered
							n = WorkspaceDef.DataManager.GetNodeById(token);
							if (n != null)
							{ //add the member - 0 value index select the last entry
								if (m == null)
								{ //get the icons first time only
									m = (DataManager)WorkspaceDef.DataManager.GetModel(n);
									lst.LargeImageList = m.LargeIcons;
									lst.SmallImageList = m.Icons;
								}
								name = DataManager.GetFullPath(n);
								if (m != null)
								{
									lvi = lst.Items.Add(name, m.GetItemImageKey(n));
								}
								else
								{
									lvi = lst.Items.Add(name);
								}
								lvi.Tag = n;
								if (display_str is null)
								{
									display_str = $"{name}";
								}
								else
								{
									display_str += $",{name}";
								}
							}
						}
					}
				}
				myVal = value;
				myField.Text = value;
				if (lst.Items.Count > 0)
				{
					btnOpen.Enabled = (multiselect == false);
					btnRemove.Enabled = true;
				}
				else
				{
					btnOpen.Enabled = false;
					btnRemove.Enabled = false;
				}
			}//eof setter
		}//eof value Property


		public override bool IsUndefined
		{
			get
			{
				return (String.IsNullOrEmpty(myVal)) ? true : false;
			}
		}

		public override System.Collections.Hashtable? Options
		{
			set
			{
				string? optn;
				myOptions = value;
				if (value == null)
				{ //default is nothing
					return;
				}
				//evaluate the known ones
				if (value["mandatory"] != null)
				{
					optn = (string?)value["mandatory"];
					Mandatory = (optn == "yes") ? true : false;
				}
				if (value["readonly"] != null)
				{
					optn = (string)value["readonly"]!;
					DisplayOnly = (optn == "yes") ? true : false;
				}
				if (value["multiselect"] != null)
				{ //is this single or multiple selection
					optn = (string)value["multiselect"]!;
					multiselect = (optn == "yes") ? true : false;
				}
				if (value["database"] != null)
				{ //what is the default database
					defDB = (string?)value["database"];
				}
				if (value["path"] != null)
				{ //what is the default path
					defPath = (string?)value["path"];
				}
				if (value["height"] != null)
				{ //we are going to set the height of the field to the value given
					optn = (string?)value["height"];
					int hgt;
					try
					{
						hgt = int.Parse(optn!);
					}
					catch (Exception)
					{
						hgt = 80; //default
					}
					if (hgt > 60)
					{
						pnl.RowStyles[3].Height = hgt - 60;
					}
					else if (hgt == 0)
					{ //the control gets set to autosize fieldname+1
						pnl.AutoSize = true;
					}
				}
				if (value["display"] != null)
				{ //what kind of display do we want to use
					optn = (string)value["display"]!;
					switch (optn)
					{
						case "largeicon": lst.View = View.LargeIcon; break;
						case "smallicon": lst.View = View.SmallIcon; break;
						case "list": lst.View = View.List; break;
						case "details": lst.View = View.Details; break;
						case "tile": lst.View = View.Tile; break;
					}//eof switch
				}
				if (Options["filters"] != null)
				{
					optn = (string)Options["filters"]!;
					dlg.Filters = optn;
				}
				if (Options["defaultfilter"] != null)
				{
					optn = (string)Options["defaultfilter"]!;
					dlg.CurrentFilter = optn;
				}
			}
		}//eof options property

		public override Parameters.StringHandler TextHandler
		{
			get { return myhdl; }
		}

		public override object Clone()
		{
			Parameter newitem = new Parameter();
			newitem.XmlDefinition = myDef;
			newitem.Undefined = Undefined;
			newitem.DisplayOnly = IsReadOnly;
			newitem.Mandatory = Mandatory;
			newitem.Value = myVal;
			newitem.Options = myOptions;
			newitem.Tip = myTip;
			if (myField.Name != null)
			{
				newitem.myName = (string)(myField.Name.Clone());
				newitem.myField.Name = newitem.myName;
			}
			if (myDescr != null)
			{
				newitem.myDescr = (string)(myDescr.Clone());
			}
			if (myHint != null)
			{
				newitem.myHint = (string)(myHint.Clone());
			}
			newitem.myType = myType;
			newitem.myMenu = myMenu;
			return (newitem);
		}
	}//eof Parameter class
}//eof Namespace
