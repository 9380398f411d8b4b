using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Resources;
using System.Drawing;
using System.Reflection;

namespace Parameters
{
	/// <summary>
	/// Parameter designed to be a file name ready to be opened as a bitmap
	/// </summary>
	public class BitmapInput : BaseParameter 
	{
				
		private TableLayoutPanel pnl;
		private Button btnBrowse; 
		private Button btnDisplay;
		private FileDialog dlg;
		private PictureBox pic;


		#region Form Events Management

		private void BrowseClick(object sender, EventArgs e)
		{			
			if (File.Exists(Value))
			{
                dlg.FileName = Value;
			}
			else if (Directory.Exists(Value))
			{
				dlg.InitialDirectory = Value;
			}
				
			DialogResult reponse = dlg.ShowDialog();
			if (reponse == DialogResult.OK)
			{			
				Value = dlg.FileName;
				this.pic.ImageLocation = dlg.FileName;
			}
		}

		private void DisplayClick(object sender, EventArgs e)
		{
			BitmapDisplayForm bmFrm = null;
			if (this.pic.Image != null)
			{
				bmFrm = new BitmapDisplayForm();
				bmFrm.Bitmap = this.pic.Image;
				bmFrm.Show();
			}
		}

		private void FieldChanged(object sender, System.EventArgs e)
		{
            this.pic.ImageLocation = this.Value;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initialization of components (field + button) corresponding to the BitmapInput instance
		/// </summary>
		public BitmapInput()
			: base() 
		{
			ResourceManager manager = new ResourceManager("Parameters.Resources", Assembly.GetExecutingAssembly());

			myField.Location = new Point(0, 0);
			myField.Dock = DockStyle.Fill;
			myField.Leave += new EventHandler(this.FieldChanged);

			pnl = new TableLayoutPanel();
            pnl.ColumnCount = 2;
            pnl.RowCount = 3;
            pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
            pnl.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
            pnl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90));
            pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnl.Padding = new Padding(1);

            this.pic = new PictureBox();
			this.pic.SizeMode = PictureBoxSizeMode.Zoom;
			this.pic.AutoSize = false;
			this.pic.Width = 300;
			this.pic.Height = 300;
			this.pic.BorderStyle = BorderStyle.FixedSingle;
			this.pic.BackColor = Color.White;
			this.pic.ErrorImage = (System.Drawing.Image)manager.GetObject("nothing");
			this.pic.InitialImage = this.pic.ErrorImage;
			this.pic.SizeMode = PictureBoxSizeMode.Zoom;
			this.pic.DoubleClick += new System.EventHandler(this.DisplayClick);
            pnl.AutoSize = true;
			pnl.Controls.Add(this.pic, 0, 1);
            pnl.SetRowSpan(this.pic, 2);
			this.pic.Left = myField.Left + (myField.Width - pic.Width)/2;

			dlg = new OpenFileDialog();
			dlg.Filter = "Bitmap (*.bmp;*.jpg;*.gif;*.png)|*.bmp;*.jpg;*.gif;*.png|All Files (*.*)|*.*";
			dlg.FileName = "";

			btnBrowse = new Button();
			btnBrowse.Text = "...";
			btnBrowse.Click += new System.EventHandler(this.BrowseClick);
			btnBrowse.Width = 30;

			btnDisplay = new Button();
			btnDisplay.Image = (System.Drawing.Image)manager.GetObject("preview");
			btnDisplay.Click += new System.EventHandler(this.DisplayClick);
			btnDisplay.Width = 30;
			pnl.Controls.Add(this.myField, 0, 0);
			pnl.Controls.Add(this.btnBrowse, 1, 0);
			pnl.Controls.Add(this.btnDisplay, 1, 1);
				
		}

		#endregion

		#region Properties

		/// <summary>
		/// Sets optionnal elements:
		///    - Accepted files extensions: key = "extension", value = list the form .ext
		///    - Accepted filters: key = "filters", value = list the form "desc 1|.ext|...|desc n|.ext" with desc i the files
        /// description corresponding to the .exti extensions
		///    - The height of the zone that displays the preview of the bitmap linked to the name
		///    - The width of the zone that displays the preview of the bitmap linked to the name
		///    - The border color of the zone that displays the preview of the bitmap linked to the name
		///    - The background color of the zone that displays the preview the bitmap linked to the name
		/// </summary>
		public override Hashtable Options
		{
			set
			{
				string val = null;
				if (value == null)
				{
					;
				}
				else
				{	// Extracting the values for each key only if the key exists in the hashtable
					// Else, we use the default value previously defined in the constructor
					if (value["mandatory"] != null)
					{
						val = (string) value["mandatory"];
						this.Mandatory = val == "yes";
					}
					if (value["readonly"] != null)
					{
						val = (string) value["readonly"];
						this.DisplayOnly = val == "yes";
					}
					if (value["filters"] != null)
					{
						dlg.Filter	= (string) value["filters"];
					}
					if (value["extension"] != null)
					{
						dlg.DefaultExt = (string) value["extension"];
					}
					if (value["width"] != null)
					{
						this.pic.Width = int.Parse((string) value["width"]);
					}
					if (value["height"] != null)
					{
						this.pic.Height = int.Parse((string) value["height"]);
					}
					if (value["bgcolor"] != null)
					{
						try
						{
							Color c = HTMLToColor((string) value["bgcolor"]);
							this.pic.BackColor = c;
						}
						catch (System.ArgumentException)
						{
							this.pic.BackColor = Color.Transparent;
						}
					}
					if (value["bordercolor"] != null)
					{
						try
						{
							this.pic.BorderStyle = BorderStyle.FixedSingle;
							Color c = HTMLToColor((string) value["bordercolor"]);
							this.pic.ForeColor = c;
						}
						catch (System.ArgumentException)
						{
							this.pic.BorderStyle = BorderStyle.None;
						}
					}
				}
			}
		} // Options


		/// <summary>
		/// Sets the parameter accordingly to the XML file definition.
		/// </summary>
		/// <value>
		/// The corresponding tag in the XML file is e.g.:
		///   <PARAMETER NAME="original" TYPE="BITMAP" DESC="image file name" OPTIONS="mandatory=yes"/>
		/// </value>
		public override XmlNode XmlDefinition 
		{
			set
			{
				myDef = value;
				if (value == null)
				{
					;
				}
				else
				{
					if (value.Attributes["NAME"] != null)
					{
						this.myName	= value.Attributes["NAME"].Value;
					}
					if (value.Attributes["TYPE"] != null)
					{
						this.type_name = value.Attributes["TYPE"].Value;
					}
					if (value.Attributes["OPTIONS"] != null)
					{
						ParametersManager.SetParameterOptions(this, value.Attributes["OPTIONS"].Value);
					}
					if (value.Attributes["DEFAULT_VALUE"] != null)
					{
						this.Value = value.Attributes["DEFAULT_VALUE"].Value;
					}
					if (value.Attributes["DESC"] != null)
					{
						this.myDescr = value.Attributes["DESC"].Value;
                        this.dlg.Title = myDescr;
					}
					if (value.Attributes["HELP"] != null)
					{
						this.myHint	= value.Attributes["HELP"].Value;
					}
				}
			}
		} // XMLDefinition


		/// <summary>
		/// Returns the type of the parameter : Bitmap
		/// </summary>
		public override DataToolTypes Type
		{
			get{return DataToolTypes.CMN_Bitmap;}
		} // Type
		
		
		/// <summary>
		/// Sets and retrives the main value of the parameter
		/// => the string contained in the associated field
		/// </summary>
		public override string Value 
		{
			get 
			{
				return FileInput.RelativeToAbsolutePath(myField.Text);
			}
			set 
			{
				myField.Text = FileInput.AbsoluteToRelativePath(value);
				this.pic.ImageLocation = value;
				InitValue = this.Value;
			}
		}

		/// <summary>
		/// Sets and returns the toot tip for the associated fields and buttons
		/// </summary>
		public override ToolTip Tip
		{
			set
			{
				if (value != null)
				{
					value.SetToolTip(this.btnBrowse, "Open a dialog box to select a file");
					value.SetToolTip(this.btnDisplay, "Open a viewer for the bitmap to zoom in/out in it");
					value.SetToolTip(this.pic, "Double-click to open a viewer for the bitmap to zoom in/out in it");
				}
			}
		} // Tip

		/// <summary>
		/// Returns the control containing all controls associated to the parameter
		/// </summary>
		public override Control FormControl
		{
			get
			{				
				return pnl;
			}
		} // FormControl


		/// <summary>
		/// Set the parameter to be editable or not
		/// </summary>
		public override bool DisplayOnly
		{
			set
			{
				myField.Enabled   = ! value;
				btnBrowse.Enabled = ! value;
			}
		}


		#endregion
		
		
	    /// <summary>
		/// Generates and returns a copy of this
		/// </summary>
		public override object Clone()
		{
			BitmapInput cl = new BitmapInput();
			cl.XmlDefinition = this.myDef;
			cl.Undefined = this.Undefined;
			cl.DisplayOnly = this.IsReadOnly;
			cl.Mandatory = this.Mandatory;
			cl.Value = this.Value;

			if (this.myName != null)
			{
				cl.myName = (string) this.myName.Clone();
			}
			if (this.myDescr != null)
			{
				cl.myDescr = (string) this.myDescr.Clone();
			}
			if (this.myHint != null)
			{
				cl.myHint = (string) this.myHint.Clone();
			}
			cl.myType = this.myType;
			cl.myMenu = this.myMenu;
			// Updates the parameter definition with the new value
			cl.myDef = this.myDef;

			return cl;			
		} // Clone


		/// <summary>
		/// Saves the value into the specified XML item
		/// </summary>
		/// <param name="item">The XML item where to save the attribute corresponding 
		/// to the parameter value</param>
		public override void SaveValueInItem(XmlNode item)
		{
			XmlAttribute xmlAttr = null;
			XmlDocument doc = null;

			if (item == null)
			{
				return ;
			}
			else if (item.Attributes != null)
			{
				xmlAttr = item.Attributes[myName];
				if (xmlAttr == null)
				{
					doc = item.OwnerDocument;
					xmlAttr = doc.CreateAttribute(myName);
					item.Attributes.Append(xmlAttr);
				}
				if (this.Value != null)
				{
					xmlAttr.Value = String.Copy(myField.Text);
				}
				else
				{
					xmlAttr.Value = "";
				}
			}
		} // SaveValueInItem


		/// <summary>
		/// Restores the parameter from the specified XML item
		/// </summary>
		/// <param name="item">The XML item from where to retreive the attribute corresponding 
		/// to the parameter value</param>
		public override void RestoreValueFromItem(XmlNode item)
		{
			if (item == null)
			{
				return ;
			}
			else if ((item.Attributes != null) && (item.Attributes[myName] != null))
			{
				myField.Text = item.Attributes[myName].Value;
			}
		} // RestoreValueFromItem
	} // BitmapInput class
} // Namespace
