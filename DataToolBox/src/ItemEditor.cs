/*
 * Edits one XML item, or a merged copy of several items with the same element name, through a form
 * generated inside a panel. Setting Item or Items looks up the item's template through the data
 * manager's model. BuildForm then shows one of two views: a two-column label/field form built from
 * the template's parameters, or, in HTML mode, a browser page named by the template's FORM
 * attribute whose elements are filled from the item's attributes. The form stores each field's
 * starting value in InitialValues, in the same order as the field controls. SaveChanges uses these
 * to write back only the fields that changed, to the single item or to every item in ItemsList
 * when a merge is active. Scroll and resize handlers keep the label and field panels in step.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Drawing;
using Parameters;
using ToolInterfaces;

namespace DataToolBox
{
    /// <summary>
    /// Control to interactively edit a Data item.
    /// Builds a form on the fly from a definiton node in the
    /// data model.
    /// </summary>
    public class ItemEditor : Panel
    {
        #region Class member variables

        private Panel labelPanel;
        private Panel fieldPanel;
        private WebBrowser HTMLDisplay;
        private SplitContainer splitForm;
        private ToolTip toolTip1;
        /// <summary>
        /// Chooses which builder BuildForm and UpdateForm call; BuildHTML switches it back to
        /// DTBForm when the template has no FORM attribute.
        /// </summary>
        private ItemEditorModes CurrentMode;
        private XmlDocument myDoc;
        /// <summary>
        /// The node the form reads from and SetAttrValue writes to; it is null whenever no template
        /// was found, which leaves the control empty. During merged editing it points to MergeItem.
        /// </summary>
        private XmlNode CurrentItem;
        /// <summary>
        /// Element created in myDoc that holds the attributes shared by the items in ItemsList,
        /// with conflicting values blanked. When it is non-null, SaveChanges writes to every item
        /// in ItemsList instead of to Item.
        /// </summary>
        private XmlNode MergeItem;
        /// <summary>
        /// Element name of the merged items, reused as the expected name when items are added to
        /// the current selection.
        /// </summary>
        private string myModelName;
        /// <summary>
        /// The items being edited together; it grows in place when a new selection contains all of
        /// them plus others.
        /// </summary>
        private ArrayList ItemsList;
        /// <summary>
        /// Starting value of each field control, kept in the same order as fieldPanel.Controls so
        /// that index i belongs to Controls[i]; SaveChanges compares against it to skip unchanged
        /// fields.
        /// </summary>
        private ArrayList InitialValues;
        private XmlNode CurrentTemplate;
        private IDataManager Manager;
        /// <summary>
        /// UserSettings per parameter, keyed by the full path of the parameter's definition node;
        /// when this is null, settings are neither restored nor stored.
        /// </summary>
        private Hashtable mySettings;

        #endregion

        #region Build the control contents

        private void BuildForm()
        {
            // Removes the split form or browser currently shown; with no item the editor stays
            // empty, which is the case when the constructor calls this.
            Controls.Clear();
            if (CurrentItem == null) return;
            switch (CurrentMode)
            {
                case ItemEditorModes.HTML: BuildHTML();  break;
                default:    BuildDTBForm(); break;
            }
        }

        /// <summary>
        /// Refreshes values in the controls already built, without rebuilding them; UpdateHTML does
        /// nothing, so in HTML mode the page keeps its current values.
        /// </summary>
        private void UpdateForm()
        {
            if (CurrentItem == null) return;
            switch (CurrentMode)
            {
                case ItemEditorModes.HTML: UpdateHTML(); break;
                default: UpdateDTBForm(); break;
            }
        }

        //Restore UserSettings kept for the parameter's attribute, or keep its own there
        internal static void RestoreUserSettings(IParameter p, Hashtable mySettings)
        {
            String path;
            // The first time a definition path is seen, or when its entry is null, the parameter's
            // own settings are stored under that path; later parameters built from the same
            // definition receive that object back.
            if (mySettings != null) 
            {
                path = DataManager.GetFullPath(p.XmlDefinition);
                if (mySettings.ContainsKey(path) && mySettings[path] != null)
                    p.UserSettings = mySettings[path];
                else
                    mySettings[path]=p.UserSettings;
            }
        }

        /// <summary>
        /// Builds one label in labelPanel and one edit control in fieldPanel for each parameter of
        /// CurrentTemplate. Every control is docked to the top and brought to front, so each new
        /// row appears below the previous one and the two columns line up row for row.
        /// </summary>
        private void BuildDTBForm()
        {
            Control label, edit;
            Control focus=null;
            IParameter[] parms = null;
            String sValue;

            labelPanel.Controls.Clear(); //clear what's inside
            fieldPanel.Controls.Clear();
            InitialValues.Clear();
            // A null result returns before splitForm is added, so the editor shows nothing.
            parms = ParametersManager.BuildAllParameters(CurrentTemplate);
            if (parms == null) return;

            foreach(IParameter p in parms)
            {
                RestoreUserSettings(p, mySettings);

                p.Tip = toolTip1;

                //Build Label first to retrieve the proper height
                label = p.BuildLabel("Microsoft Sans Serif",FontStyle.Bold,8);
                label.Dock = DockStyle.Top;
                label.AutoSize = false;
                labelPanel.Controls.Add(label);
                // BringToFront moves the newest control to index 0 of the parent's Controls, and
                // top docking lays out from the back, so the first parameter ends up on top but at
                // the last index.
                label.BringToFront();
                Padding lblSpacing = new Padding(1);
                label.Margin = lblSpacing;

                p.RestoreValueFromItem(CurrentItem);

                // Path values are stored relative to the workspace and turned into absolute paths
                // for editing; SaveChanges converts them back before saving.
                if (p.Type == DataToolTypes.CMN_Bitmap || p.Type == DataToolTypes.CMN_File || p.Type == DataToolTypes.CMN_Directory)
                {
                    sValue = p.Value;
                    if (!string.IsNullOrEmpty(sValue))
                        p.Value = WorkspaceDef.RelativeToAbsolutePath(sValue);
                }

                // Mandatory parameters get a red label; SaveChanges refuses to save while one of
                // them is undefined.
                if (p.IsMandatory) label.ForeColor = Color.Red;

                //Set Tool Tip
                if (toolTip1 != null && !string.IsNullOrEmpty(p.Hint))
                {
                    toolTip1.SetToolTip(label,p.Hint);
                }

                // A parameter without a form control gets a label only and takes no slot in
                // InitialValues, which keeps InitialValues aligned with fieldPanel.Controls.
                edit = p.FormControl;
                if (edit != null)
                {
                    //Keep the first Control to take the focus
                    if (focus==null) 
                        focus=edit;

                    //Set tag
                    edit.Tag = p;
                    
                    Padding spacing = new Padding(1);
                    edit.Padding = spacing;
                    edit.Dock = DockStyle.Top;

                    fieldPanel.Controls.Add(edit);
                    // Inserting at 0 mirrors BringToFront. For parameters A, B and C, the field
                    // controls end up in the order C, B, A, and so do their initial values, so
                    // index i in both lists refers to the same parameter.
                    InitialValues.Insert(0, p.Value);  //Keep value to compare upon leaving
                    edit.BringToFront();

                    //Adjust label height
                    label.Height = edit.Height;
                }
            }
            

            //Form final cleanup
            splitForm.Dock = DockStyle.Fill;
            // The split form is added only after both panels are filled, and the inner panels are
            // then sized to the two halves.
            Controls.Add(splitForm);
            labelPanel.Size = new Size(splitForm.Panel1.Width,splitForm.Panel1.Height);
            fieldPanel.Size = new Size(splitForm.Panel2.Width, splitForm.Panel2.Height);
            // Focus goes to the edit control of the first parameter, which is the top row.
            if (focus != null) focus.Focus();
        }

        /// <summary>
        /// When FORM names an existing file, the page is loaded and FillHTMLForm fills it once
        /// loading completes. When FORM is present but the file does not exist, nothing is added
        /// and the editor stays empty.
        /// </summary>
        private void BuildHTML()
        {
            String FormPath = null;


            //The display form is in HTML format.
            //Check template definition for a HTML Form
            if (CurrentTemplate.Attributes["FORM"] != null)
            {
                //Get the absolut path of the HTML form
                FormPath = WorkspaceDef.RelativeToAbsolutePath(CurrentTemplate.Attributes["FORM"].Value);

                //If the form file exist, then load and populate it with the attribute values
                if (System.IO.File.Exists(FormPath))
                {
                    HTMLDisplay.Visible = true;
                    //Get notification when the form is loaded
                    HTMLDisplay.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(FillHTMLForm);
                    // Navigation is allowed only for this load; FillHTMLForm turns it off again.
                    HTMLDisplay.AllowNavigation = true;
                    HTMLDisplay.Navigate(FormPath);
                    Controls.Add(HTMLDisplay);
                }
            }
            else //no HTML form in template --> default to Windows form
            {
                // Falls back to form mode. The change persists, so later rebuilds also use the
                // Windows form until DisplayMode is set again.
                CurrentMode = ItemEditorModes.DTBForm;
                BuildForm();
                return;
            }
        }

        /// <summary>
        /// Used when merged items are added. It re-reads each field from CurrentItem into the
        /// existing controls and resets InitialValues by the same index, which relies on
        /// BuildDTBForm having created one InitialValues entry per field control.
        /// </summary>
        private void UpdateDTBForm()
        {
            IParameter parm = null;
            
            int i = 0;
            String sValue;

            foreach (Control edit in fieldPanel.Controls)
            {
                parm = (IParameter)(edit.Tag);

                parm.RestoreValueFromItem(CurrentItem);

                if (parm.Type == DataToolTypes.CMN_Bitmap || parm.Type == DataToolTypes.CMN_File || parm.Type == DataToolTypes.CMN_Directory)
                {
                    sValue = parm.Value;
                    if (!string.IsNullOrEmpty(sValue))
                        parm.Value = WorkspaceDef.RelativeToAbsolutePath(sValue);
                }

                InitialValues[i++]=parm.Value;  //reset the initial values
            }
        }

        private void UpdateHTML()
        {

        }

        #endregion

        #region Handle changes in UI from the mouse wheel

        /// <summary>
        /// Copies the field column's new vertical scroll position to the label column so rows stay
        /// beside their labels; horizontal scrolling is not mirrored. The labelPanel handler below
        /// does the reverse.
        /// </summary>
        private void fieldPanel_Scroll(object sender, ScrollEventArgs e)
        {
            Point labelScroll;
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                labelScroll = labelPanel.AutoScrollPosition;
                labelScroll = new Point(labelScroll.X,e.NewValue);
                labelPanel.AutoScrollPosition = labelScroll;
            }
        }

        private void labelPanel_Scroll(object sender, ScrollEventArgs e)
        {
            Point fieldScroll;
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                fieldScroll = fieldPanel.AutoScrollPosition;
                fieldScroll = new Point(fieldScroll.X, e.NewValue);
                fieldPanel.AutoScrollPosition = fieldScroll;
            }
        }

        #endregion

        #region Handle changes to the size of the UI

        /// <summary>
        /// Keeps the label column the same height as the field column so both scroll over the same
        /// range.
        /// </summary>
        private void fieldPanel_SizeChanged(object sender, EventArgs e)
        {
            labelPanel.Height = fieldPanel.Height;
        }

        #endregion

        #region Modify Attribute Value (internal. no events fired)

        /// <summary>
        /// Writes to Item, so in merged mode the change lands in MergeItem and not in the items of
        /// ItemsList. A node whose Attributes is null is ignored, and a missing attribute is
        /// created through the item's owner document.
        /// </summary>
        private void SetAttrValue(string AttrName,string Value)
        {
            XmlAttribute Attr=null;
            XmlDocument Doc=null;

            if (Item.Attributes!=null)
            {
                Attr = Item.Attributes[AttrName];
                if (Attr==null)
                {
                    Doc = Item.OwnerDocument;
                    Attr=Doc.CreateAttribute(AttrName);
                    Item.Attributes.Append(Attr);
                }
                Attr.Value = string.Copy(Value);
            }
        }

        #endregion

        #region Apply Form values to the item in the data tree

        /// <summary>
        /// Runs when the browser finishes loading the form page. For each attribute of the current
        /// item, the element whose id equals the attribute name gets its VALUE set. Attributes with
        /// no matching element are skipped, and page elements with no matching attribute keep their
        /// page values.
        /// </summary>
        private void FillHTMLForm(Object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement el = null;

            // Blocks further navigation so the filled page stays shown.
            HTMLDisplay.AllowNavigation = false;
            foreach (XmlAttribute attr in CurrentItem.Attributes)
            {
                el = HTMLDisplay.Document.GetElementById(attr.Name);
                if (el != null)
                {
                    el.SetAttribute("VALUE", attr.Value);
                }
            }
        }


        #endregion

        #region Public methods and properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ItemEditor(IDataManager GMan)
        {
            bool isOk = false;

            // If any step throws, isOk stays false and finally disposes the half-built control
            // before the exception propagates.
            try
            {
                //Keep the context
                Manager = GMan;

                // Initialize
                myDoc = new XmlDocument();
                mySettings = null;
                MergeItem = null;
                myModelName = null;
                CurrentItem = null;
                ItemsList = null;
                InitialValues = new ArrayList();

                // Initialize HTMLDisplay
                this.HTMLDisplay = new System.Windows.Forms.WebBrowser();
                HTMLDisplay.AllowNavigation = false;
                HTMLDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                HTMLDisplay.Location = new System.Drawing.Point(12, 12);
                HTMLDisplay.MinimumSize = new Size(20, 20);
                HTMLDisplay.Name = "HTMLDisplay";
                HTMLDisplay.Size = new Size(650, 300);
                HTMLDisplay.TabIndex = 5;
                HTMLDisplay.Visible = false;
                HTMLDisplay.IsWebBrowserContextMenuEnabled = false;
                HTMLDisplay.WebBrowserShortcutsEnabled = false;
                HTMLDisplay.AllowWebBrowserDrop = false;

                // Initialize labelPanel
                labelPanel = new Panel();
                labelPanel.AutoScroll = true;
                labelPanel.AutoSize = true;
                labelPanel.Location = new System.Drawing.Point(0, 00);
                labelPanel.BackColor = Color.Transparent;
                labelPanel.Name = "labelPanel";
                labelPanel.TabIndex = 3;
                labelPanel.Dock = DockStyle.Fill;
                labelPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(labelPanel_Scroll);

                // Initialize fieldPanel
                fieldPanel = new Panel();
                fieldPanel.AutoScroll = true;
                fieldPanel.AutoSize = true;
                fieldPanel.BackColor = Color.Transparent;
                fieldPanel.Location = new System.Drawing.Point(0, 0);
                fieldPanel.Name = "fieldPanel";
                fieldPanel.Padding = new Padding(3);
                fieldPanel.TabIndex = 4;
                fieldPanel.Dock = DockStyle.Fill;
                fieldPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(fieldPanel_Scroll);
                fieldPanel.SizeChanged += new System.EventHandler(fieldPanel_SizeChanged);

                //Split form beween label and value panel
                splitForm = new SplitContainer();
                splitForm.Orientation = Orientation.Vertical;
                // Based on the panel's width at construction, before any parent docks or sizes it;
                // the SplitterDistance property lets callers change it.
                splitForm.SplitterDistance = this.Width / 4;
                splitForm.Panel1.Controls.Add(labelPanel);
                splitForm.Panel2.Controls.Add(fieldPanel);

                //Set default mode
                CurrentMode = ItemEditorModes.DTBForm;

                //Set User Paint
                ControlStyles styles = 
                    ControlStyles.UserPaint | 
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.OptimizedDoubleBuffer;
                // User painting with double buffering, applied to this panel.
                this.SetStyle(styles, true);

                //Build the form
                BuildForm();
                isOk = true;
            }
            finally
            {
                if (!isOk)
                    Dispose();
            }
        }

        #endregion

        #region Rendering Mode

        /// <summary>
        /// Get or set the display mode
        /// </summary>
        public ItemEditorModes DisplayMode
        {
            get
            {
                return CurrentMode;
            }
            set
            {
                // The form is rebuilt only when the mode actually changes.
                if (value != CurrentMode)
                {
                    CurrentMode=value;
                    BuildForm();
                }
            }
        }

        #endregion

        #region Working item

        /// <summary>
        /// Get or set the current item
        /// </summary>
        public XmlNode Item
        {
            get
            {
                return CurrentItem;
            }
            set
            {

                // Assigning the same node again does nothing; RefreshForm forces a rebuild.
                if (!object.ReferenceEquals(CurrentItem,value))
                {
                    XmlNode Template=null;
                    IDataModel Model = null;

                    MergeItem = null;
                    CurrentItem = null;
                    CurrentTemplate = null;

                    // When the model or template cannot be found, CurrentItem stays null and
                    // BuildForm leaves the editor empty. MergeItem has been cleared, so
                    // SaveChanges writes to this node only.
                    Model = Manager.GetModel(value);
                    if (Model != null)
                    {
                        Template = Model.GetModelNode(value);
                        if (Template != null)
                        {
                            CurrentTemplate = Template;
                            CurrentItem = value;
                        }
                    }

                    BuildForm();
                }
            }
        }

        /// <summary>
        /// Add items of the same model. Merge them in one item.
        /// </summary>
        public ArrayList Items
        {
            set
            {
                String hint = null;
                XmlAttribute NewAttr;
                ArrayList NewList = null;

                //Get first item from array
                if (value.Count == 1)
                {
                    // A single item goes through Item, which discards the merge node.
                    Item = (XmlNode)value[0];
                    return;
                }

                //Check if value contains the items of ItemsList and more
                if (ItemsList != null && value.Count > ItemsList.Count && Array.TrueForAll(ItemsList.ToArray(), value.Contains))
                {
                    // Example: ItemsList holds A and B, and value holds A, B and C. Only C goes
                    // into NewList and is appended to ItemsList, while the existing MergeItem and
                    // template are kept. C is appended before the name check below.
                    NewList = new ArrayList();
                    foreach (XmlNode newitem in value)
                    {
                        if (!ItemsList.Contains(newitem))
                        {
                            NewList.Add(newitem);
                            ItemsList.Add(newitem);
                        }
                    }
                    hint = myModelName;
                }
                else
                {
                    // Any other selection, including an empty one, replaces the merge. With no
                    // items, hint stays null and the setter returns after clearing CurrentItem
                    // without rebuilding the form.
                    ItemsList=value;
                    NewList = value;
                    hint = null;
                    MergeItem = null;
                    CurrentItem = null;
                    CurrentTemplate = null;
                }

                // All new items must share one element name, and when the selection is extended,
                // that name must match the current merged name. Otherwise the setter returns
                // without touching the merge node or the form.
                bool IsHomogen = true;
                foreach (XmlNode item in NewList)
                {
                    if (hint == null) hint = item.Name;
                    else if (hint != item.Name)
                    {
                        IsHomogen = false;
                        break;
                    }
                }

                myModelName = hint;

                if (hint == null || !IsHomogen) return;

                //Create/Update the merge node for editting
                if (MergeItem == null) 
                    MergeItem=myDoc.CreateElement(hint);

                // Example: A has Color=red and ID=1, and B has Color=blue and ID=2, giving
                // MergeItem Color="" and ID="2". An attribute found in only some items keeps the
                // value from the first item that has it, while ID takes the last item's value. A
                // blanked field is skipped on save unless the user edits it.
                foreach (XmlNode item in NewList)
                {
                    foreach (XmlAttribute attr in item.Attributes)
                    {
                        NewAttr = MergeItem.Attributes[attr.Name];
                        if (NewAttr == null)
                        {
                            NewAttr=myDoc.CreateAttribute(attr.Name);
                            MergeItem.Attributes.Append(NewAttr);
                            NewAttr.Value=attr.Value;
                        }
                        else //If attribute already exists
                        {
                            //Do not change ID
                            if (attr.Name == "ID") NewAttr.Value=attr.Value; 
                            //Check that attribute values are all the same
                            //If not leave blank -> values will be not be merged
                            else if (NewAttr.Value!=attr.Value)  NewAttr.Value="";
                        }

                    }
                }

                // A new merge looks up the template from the merge element and rebuilds the form;
                // an extended merge reuses the template and only refreshes the field values.
                if (CurrentTemplate == null)
                {
                    XmlNode Template = null;
                    IDataModel Model = null;

                    Model = Manager.GetModel(MergeItem);
                    if (Model != null)
                    {
                        Template = Model.GetModelNode(MergeItem);
                        if (Template != null)
                        {
                            CurrentTemplate = Template;
                            CurrentItem = MergeItem;
                        }
                    }
                    BuildForm();
                }
                else 
                    UpdateForm();
                    
            }
        }

        #endregion

        #region Possible Tool Tip

        /// <summary>
        /// Set the tool tip that may be displayed on the form
        /// </summary>
        public ToolTip ToolTip
        {
            get
            {
                return toolTip1;
            }
            set
            {
                toolTip1=value;
            }
        }

        #endregion

        #region Possible Settings

        /// <summary>
        /// Get or set the UserSettings to be associated to the parameter when building the UI
        /// </summary>
        public Hashtable UserSettings
        {
            get
            {
                return mySettings;
            }
            set
            {
                mySettings=value;
            }
        }

        #endregion

        #region Splitter Position

        /// <summary>
        /// Position of the splitter
        /// </summary>
        public int SplitterDistance
        {
            get
            {
                return splitForm.SplitterDistance;
            }
            set
            {
                splitForm.SplitterDistance = value;
            }
        }

        #endregion

        #region Background color

        /// <summary>
        /// Background color of the control
        /// </summary>
        public Color BgColor
        {
            get
            {
                return labelPanel.BackColor;
            }
            set
            {
                // Only labelPanel's color changes; the field column and the browser keep theirs.
                labelPanel.BackColor = value;
            }
        }


        #endregion

        #region Save changes to item

        /// <summary>
        /// Save changes to Item
        /// </summary>
        public bool SaveChanges()
        {
            IParameter parm;
            GeneralManager Man;

            // In HTML mode, each page element's VALUE is copied back into the item attribute of
            // the same name through SetAttrValue, with no mandatory check, and the method returns
            // true.
            if (CurrentMode == ItemEditorModes.HTML)
            {
                HtmlElement Ele;

                foreach (XmlAttribute attr in CurrentItem.Attributes)
                {
                    Ele=HTMLDisplay.Document.GetElementById(attr.Name);
                    if (Ele!=null)
                    {
                        //Set the modified value
                        SetAttrValue(attr.Name,Ele.GetAttribute("VALUE"));
                    }
                }

                return true;
            }

            //Work with formular
            Man = (GeneralManager)(Manager);

            //Check values end refresh the underlying Data
            int ndx = 0;
            // Walks the field controls in Controls order, which is the reverse of the parameter
            // order, and advances ndx into InitialValues in step. The comparison below happens
            // before the path conversion because InitialValues hold absolute paths.
            foreach (Control edit in fieldPanel.Controls)
            {
                parm = (IParameter)(edit.Tag);

                if (parm == null) continue;

                //Check for mandatory parameter
                if (parm.IsMandatory && parm.IsUndefined)
                {
                    // Stops at the first undefined mandatory parameter in this order and moves
                    // focus to its control. Parameters visited earlier in the loop may already
                    // have been saved; CancelUserOperation is called before returning false.
                    System.Windows.Forms.MessageBox.Show(string.Format("Please fill parameter {0}. This parameter is mandatory.", parm.Name), "Missing value", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    edit.Focus();
                    Man.CancelUserOperation();
                    return false;
                }

                //Do not save unchanged data
                if (parm.Value == (String)InitialValues[ndx++]) 
                    continue;

                //Save parameter in item
                if (parm.Type == DataToolTypes.CMN_Bitmap || parm.Type == DataToolTypes.CMN_File || parm.Type == DataToolTypes.CMN_Directory)
                    parm.Value = WorkspaceDef.AbsoluteToRelativePath(parm.Value);

                // StartUserOperation is called for each changed parameter before its value is
                // saved, while EndUserOperation runs once after the loop, including when nothing
                // changed.
                Man.StartUserOperation("Edit selection from List View Renderer");
                if (MergeItem == null)
                {
                    parm.SaveValueInItem(Item);
                }
                else
                {
                    // With a merge active, the value goes to every item in ItemsList, so all of
                    // them get the same value for this parameter while unchanged parameters keep
                    // each item's own value.
                    foreach (XmlNode item in ItemsList)
                        parm.SaveValueInItem(item);

                }

            }
            Man.EndUserOperation();
            return true;
        }

        #endregion

        #region Event to Rebuild the form

        /// <summary>
        /// Rebuild the form
        /// </summary>
        public void RefreshForm()
        {
            BuildForm();
        }

        #endregion

        #region Request the focus

        /// <summary>
        /// set the first parameter wiith the focus
        /// </summary>
        public new bool Focus()
        {
            // Controls[0] is the control brought to front last in BuildDTBForm, which is the edit
            // control of the last parameter, the bottom row. The method returns true even when
            // there are no field controls.
            if (fieldPanel.Controls.Count > 0)
                fieldPanel.Controls[0].Focus();
            return true;
        }
        #endregion

        #endregion
    }
}
