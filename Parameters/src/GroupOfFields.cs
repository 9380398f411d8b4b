using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Resources;

namespace Parameters {

	/// <summary>
	/// GroupOfFields presents an expandable group of Parameter objects. The decription text is shown in large foint on a
	/// button if the group is expandable.
	///	Horizontal or Verticak presentation can be selected. Parameters can be added in all parameter formats including BaseParameter,
	///	NumericInput, DataInput, etc. on arbitrary position in the list and can be fetched back by Value property.
	/// </summary>
	public class GroupOfFields : BaseParameter {

		TableLayoutPanel  mainPanel;
		Label				btn;
		SplitContainer		subPanel;
		Panel 				labelPanel;
		Panel 				fieldPanel;
		int					SavedPanelHeight;
		DockStyle			SavedDockStyle;
		bool				Expanded;
		Label				lbl;
		char				mySeparator;
		IParameter[]		myParameters;
		bool				Expandable;
		bool				Horizontal;
		
		private class PreviousState {
			public string Text;
			public Image  Icon;
		}

		/// <summary>
		/// Initializes a new instance of GroupOfFields with default settings
		/// </summary>
		public GroupOfFields() {
			lbl = null;
			btn = new Label();
			btn.TextAlign = ContentAlignment.MiddleLeft;
			btn.Click += new EventHandler(BtnClick);
			btn.Dock = DockStyle.Fill;
			btn.BackColor = System.Drawing.Color.Black;
			btn.ForeColor = System.Drawing.Color.White;
			btn.Font = new Font("Arial",7,FontStyle.Regular,GraphicsUnit.Point,0);
			btn.FlatStyle = FlatStyle.Flat;
			btn.Padding = new Padding(3);
			btn.Margin = new Padding(0);

			mainPanel = new TableLayoutPanel();
			mainPanel.ColumnCount = 1;
			mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100));

			mainPanel.CellBorderStyle      = TableLayoutPanelCellBorderStyle.None;
			mainPanel.BorderStyle          = BorderStyle.FixedSingle;
			mainPanel.Margin               = new Padding(0);
			mainPanel.Padding              = new Padding(0);
			mainPanel.AutoSize             = false;
			mainPanel.AutoScroll           = false;

			labelPanel = new Panel();
			labelPanel.Dock           = DockStyle.Fill;
			labelPanel.AutoScroll     = true;
			labelPanel.Scroll += new ScrollEventHandler(labelPanel_Scroll);

			fieldPanel = new Panel();
			fieldPanel.Dock           = DockStyle.Fill;
			fieldPanel.AutoScroll     = true;
			fieldPanel.Scroll += new ScrollEventHandler(fieldPanel_Scroll);

			subPanel = new SplitContainer();
			subPanel.Margin                = new Padding(0);
			subPanel.Padding               = new Padding(1);
			subPanel.BorderStyle           = BorderStyle.None;
			subPanel.Dock                  = DockStyle.Fill;
			subPanel.Panel1.Controls.Add(labelPanel);
			subPanel.Panel2.Controls.Add(fieldPanel);

			subPanel.AutoScroll = false;

			myParameters    = new IParameter[0];
			mySeparator     = ',';
			Expanded        = true;

			BuildControl();
		}
		
		private void BtnClick(object o, EventArgs e) {
			PreviousState s = null;
			RowStyle rs = mainPanel.RowStyles[1];
			if (!Expanded) {
				Expanded               = true;
				mainPanel.Dock         = SavedDockStyle;
				mainPanel.Height       = SavedPanelHeight;
				lbl.Height             = mainPanel.Height;
				rs.SizeType            = SizeType.Percent;
				rs.Height              = 100;
			}
			else {
				Expanded               = false;
				SavedDockStyle         = mainPanel.Dock;
				SavedPanelHeight       = mainPanel.Height;
				mainPanel.Dock         = DockStyle.Top;
				rs.SizeType            = SizeType.Absolute;
				mainPanel.Height       = (int)mainPanel.RowStyles[0].Height;
				lbl.Height             = mainPanel.Height;
			}

			s = (PreviousState)btn.Tag;
			string t = s.Text;
			Image  i = s.Icon;
			s.Text = btn.Text;
			s.Icon = btn.Image;
			btn.Image = i;
			btn.Text = t;
		}

		private IParameter BuildParameter(XmlNode Attr) {
			return ParametersManager.BuildParameter(Attr);
		}

		/// <summary>
		/// Gets the list of parameters
		/// </summary>
		public IParameter[] Parameters {
			get {
				return myParameters; 
			}
			set {
				myParameters = value;
				BuildControl();
			}
		}

		/// <summary>
		/// Gets or sets if the parameter group is expandableu
		/// </summary>
		public bool IsExpandable {
			get {
				return Expandable;
			}
			set {
				Expandable=value;
				BuildControl();
			}
		}

		/// <summary>
		/// Gets or sets if the parameter group is horizontal
		/// </summary>
		public bool IsHorizontal {
			get {
				return Horizontal;
			}
			set {
				Horizontal=value;
				BuildControl();
			}
		}

		/// <summary>
		/// Rebuilds the GroupOfFields control.
		/// </summary>
		private void BuildControl() {
			Label lbl;
			IParameter par;
			Control ctr;
			int i;
			PreviousState s;
			ResourceManager Resmgr = new ResourceManager("Parameters.Resources",Assembly.GetExecutingAssembly());

			Font f = new Font("Arial",8,FontStyle.Bold,GraphicsUnit.Point,0);
			par = null;
			lbl = null;
			ctr = null;
			i = 0;
			s = null;

			mainPanel.Controls.Clear();
			mainPanel.RowStyles.Clear();
			subPanel.SplitterDistance = mainPanel.Width / 4;
			labelPanel.Controls.Clear();
			fieldPanel.Controls.Clear();

			if (Expandable) {
				mainPanel.RowCount = 2;
				mainPanel.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
				mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent,100));
				btn.Text    = "      "+myDescr;
				btn.Font    = f;
				btn.BackgroundImage = (Image)Resmgr.GetObject("group_banner");
				btn.BackgroundImageLayout = ImageLayout.Stretch;
				btn.Image  = (Image)Resmgr.GetObject("collapse_arrow");
				btn.ImageAlign = ContentAlignment.MiddleLeft;
				s = new PreviousState();
				s.Text = "      "+myDescr;
				s.Icon = (Image)Resmgr.GetObject("expand_arrow");
				btn.Tag = s;
				mainPanel.Controls.Add(btn,0,0);
				mainPanel.Controls.Add(subPanel,0,1);
			}
			else {
				mainPanel.RowCount = 1;
				mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent,100));
				mainPanel.Controls.Add(subPanel,0,0);
			}
			if (Horizontal)
				subPanel.Orientation = Orientation.Horizontal;
			else
				subPanel.Orientation = Orientation.Vertical;

			DockStyle docs;
			if (Horizontal)
				docs = DockStyle.Left;
			else
				docs = DockStyle.Top;

			for (i = myParameters.Length-1 ; i >= 0 ; i--) {
				par      = myParameters[i];
				par.Tip  = myTip;

				lbl      = (Label)par.BuildLabel("Arial",FontStyle.Bold,8);
				if (lbl != null) {
					lbl.TextAlign   = ContentAlignment.TopLeft;
					lbl.AutoEllipsis= true;
					lbl.AutoSize    = false;
					lbl.Dock        = docs;
					if (par.IsMandatory) {
						lbl.ForeColor = Color.Red;
					}

					if (myTip != null)
						if (par.Hint != null && par.Hint != "") {
							myTip.SetToolTip(lbl,par.Hint);
						}

					labelPanel.Controls.Add(lbl);
				}

				ctr      = par.FormControl;
				if (ctr != null) {
					ctr.Dock       = docs;
					ctr.AutoSize   = false;
					ctr.Tag        = par;
					par.DisplayOnly = DisplayOnly;
					fieldPanel.Controls.Add(ctr);

					if (lbl != null) {
						if (Horizontal)
							lbl.Width    = ctr.Width;
						else
							lbl.Height    = ctr.Height;
					}
				}
			}
		}

		private void fieldPanel_Scroll(object sender, ScrollEventArgs e) {
			if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) {
				Point p = labelPanel.AutoScrollPosition;
				p = new Point(p.X,e.NewValue);
				labelPanel.AutoScrollPosition = p;
			}
		}

		private void labelPanel_Scroll(object sender, ScrollEventArgs e) {
			if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) {
				Point p = fieldPanel.AutoScrollPosition;
				p = new Point(p.X,e.NewValue);
				fieldPanel.AutoScrollPosition = p;
			}
		}

		/// <summary>
		/// Sets the options found in Hashtable Options object.
		/// Background: Wodel fill this hashtable with all options found in the
		/// 'options' attribut in the xml discription
		/// </summary>
		public override Hashtable Options	{
			set {
				string orientation    = null;
				string expandable     = null;
				int height = 0;
				if (value == null)
					return;
				base.Options = value;

				if (value["orientation"] != null) {
					orientation = (string)value["orientation"];
					IsHorizontal = ( orientation == "horizontal" ? true : false );
				}
				if (value["expandable"] != null) {
					expandable = (string)value["expandable"];
					Expandable  = ( expandable == "yes" ? true : false );
				}
				if (value["separator"] != null) {
					if (value["separator"] is string) {
						string separator = (string)value["separator"];
						if (separator.Length > 0)
							mySeparator = separator[0];
					}
					else
						mySeparator  = ((char)value["separator"]);
				}
				BuildControl();
				if (value["height"] != null) {
					subPanel.AutoSize       = false;
					subPanel.AutoScroll     = true;
					try {
						height = Int32.Parse((string)value["height"]);
					}
					catch (Exception) {
						subPanel.AutoSize       = true;
						subPanel.AutoScroll     = false;
					}
					if (Expandable) {
						mainPanel.RowStyles[1].SizeType = SizeType.AutoSize;
					}
					else {
						mainPanel.RowStyles[0].SizeType = SizeType.AutoSize; 
					}
					subPanel.Height =height;
				}
			}
		}

		/// <summary>
		/// Sets the list of parameters. Static Wodel method ParameterManager.BuildAttribute is used to construct the parameter
		/// </summary>
		public override XmlNode XmlDefinition {
			set {
				int					i;
				IEnumerator         enu = null;
				XmlNode myNode      = null;
				
				myDef   = value;
				i       = 0;

				if (value == null) {
				}
				else {
					if (value.Attributes["NAME"] != null) {
						myName     = value.Attributes["NAME"].Value;
					}
					if (value.Attributes["TYPE"] != null) {
						type_name  = value.Attributes["TYPE"].Value;
					}
					if (value.Attributes["OPTIONS"] != null) {
						ParametersManager.SetParameterOptions(this, value.Attributes["OPTIONS"].Value );
					}
					if (value.Attributes["DESC"] != null) {
						myDescr    = value.Attributes["DESC"].Value;
					}
					if (value.Attributes["HELP"] != null) {
						myHint     = value.Attributes["HELP"].Value;
					}
					if (value.HasChildNodes) {
						if (myParameters != null)
							myParameters = null;

						myParameters = new IParameter[value.ChildNodes.Count];

						i = 0;
						enu  = value.ChildNodes.GetEnumerator();
						while (enu.MoveNext()) {
							myNode = (XmlNode)enu.Current;
							if (myNode.Name == "ATTRIBUTE") {
								myParameters[i] = BuildParameter(myNode);
								i++;
							}
						}
						Array.Resize(ref myParameters,i);
					}
					if (value.Attributes["DEFAULT_VALUE"] != null) {
						Value      = value.Attributes["DEFAULT_VALUE"].Value;
					}
					BuildControl();
				}
			}
		}

		/// <summary>
		///	ParameterType returns the parameter type, which is GroupOfFields
		/// </summary>
		public override DataToolTypes Type {
			get {
				return DataToolTypes.CMN_Group;
			}
		}


		/// <summary>
		/// Tip property inherited from IParameter interface. The tip is a ToolTip.
		/// If the parameter becomes part of a form control where all other parameter share a common tool tip, then this property 
		/// should be set. If any parameter in this form is changed later on, the caller is responsable for setting Tip again. 
		/// The programmer has full contol over all common variables by the caller and the parameter can be assured that new
		/// tip are always picked up
		/// </summary>
		public override ToolTip Tip {
			set {
				if (myTip != null && value != null && myTip != value)
					myTip.Dispose();
				if (value != null) {
					myTip = value;
					BuildControl();
				}
			}
		}

		/// <summary>
		/// Implementes the Value accessor function for IParameter
		/// </summary>
		public override string Value {
			get {
				string internvalue = null;
				int i;
				IParameter par;
				IParameter[] parr;
				par       = null;
				parr      = myParameters;

				for (i = 0 ; i < parr.Length ; i++ ) {
					par      = parr[i];
					if (internvalue != null)
						internvalue = internvalue + mySeparator + par.Value; 
					else
						internvalue = par.Value;
				}
				return internvalue;
			}

			set {
				string[] sarr = null;
				int i = 0;
				if (value != null && value != "") {
					sarr = value.Split(mySeparator);
					foreach (string s in sarr) {
						Parameters[i].Value = s;
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Not yet implemented
		/// </summary>
		public override bool IsMandatory {
			get {
				return false;
			}
		}
		/// <summary>
		/// Not yet implemented
		/// </summary>
		public override bool IsUndefined {
			get {
				return false;
			}
		}

		/// <summary>
		/// Not yet implemented
		/// </summary>
		public override bool DisplayOnly {
			set {
			}
		}

		/// <summary>
		/// Returns the GroupOfFields panel
		/// </summary>
		public override Control FormControl {
			get {
				return mainPanel;
			}
		}

		/// <summary>
		/// Returns the label of the GroupOfFields
		/// </summary>
		/// <param name="TypeFace">Typeface of label</param>
		/// <param name="Style">Style of the label</param>
		/// <param name="Size">Size of the label</param>
		/// <returns>label of the group</returns>
		public override Control BuildLabel(string TypeFace, FontStyle Style, ushort Size) {
			lbl = (Label)base.BuildLabel(TypeFace,Style,Size);
			return lbl;
		}

		/// <summary>
		/// Not yet implemented
		/// </summary>
		public override string BuildHTMLString() {
			return "";
		}

		/// <summary>
		/// Clone the parameter group.
		/// </summary>
		public override object Clone() {		
			GroupOfFields newParameter = new GroupOfFields();
			newParameter.Expandable = this.Expandable;
			newParameter.Horizontal = this.Horizontal;
			newParameter.Parameters = Array.ConvertAll(this.myParameters, p => (IParameter)p.Clone());
			newParameter.XmlDefinition = this.myDef;
			newParameter.Undefined = Undefined;
			newParameter.DisplayOnly = IsReadOnly;
			newParameter.Mandatory = Mandatory;
			newParameter.Value = this.Value;
		
			if (myName != null)
				newParameter.myName = (string)myName.Clone();
			if (myDescr != null)
				newParameter.myDescr = (string)myDescr.Clone();
			if (myHint != null)
				newParameter.myHint = (string)myHint.Clone();

			newParameter.myType = myType;
			newParameter.myMenu = myMenu;
			newParameter.myDef = myDef;

			return newParameter;
		}

		/// <summary>
		/// Save the value of the composed parameter in the the XmlNote for the parameter.
		/// Here each parameter is called to save its content in the node item.
		/// </summary>
		/// <param name="item">The item which is going to be manipulated</param>
		public override void SaveValueInItem(XmlNode item) {
			int i;
			IParameter[] param = null;
			IParameter par = null;

			if (myParameters != null) {
				param = myParameters;
				for (i = 0 ; i < param.Length ; i++) {
					par = param[i];
					par.SaveValueInItem(item);
				}
			}
		}


		/// <summary>
		/// Restore the parameter value from an item restored from CVS base
		/// </summary>
		/// <param name="item">The item which is going to be manipulated</param>
		public override void RestoreValueFromItem(XmlNode item) {
			int i;
			IParameter[] param = null;
			IParameter par = null;
			
			if (myParameters != null) {
				param = myParameters;
				for (i = 0 ; i < param.Length ; i++) {
					par = param[i];
					par.RestoreValueFromItem(item);
				}
			}
		}
	}
}
