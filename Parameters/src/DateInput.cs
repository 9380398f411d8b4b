using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

namespace Parameters
{
	/// <summary>
	/// A parameter that represent a date and has a corresponding form field : DateInput
	/// </summary>
	public class DateInput : BaseParameter 
	{
 		/// <summary>
		/// The form field
		/// </summary>
		private Control		fld;

		/// <summary>
		/// The form date time picker control
		/// </summary>
		private DateTimePicker dtpick;
		
		/// <summary>
		/// Constructor of the DateInput class: creation of the field (a DateTimePicker)
		/// </summary>
		public DateInput() : base()
		{
			dtpick = new DateTimePicker();
			dtpick.Format = DateTimePickerFormat.Custom;
			dtpick.CustomFormat = "dd/MM/yyyy HH:mm:ss";
			dtpick.MinDate = DateTimePicker.MinimumDateTime;
			dtpick.Visible = true;
			dtpick.Size = new Size(200, 20);

			base.type_name = "DATETIME";
		}


		/// <summary>
		/// Return the type of the parameter: DateTime
		/// </summary>
		public override DataToolTypes Type
		{
			get{return DataToolTypes.CMN_DateTime; }
		} // Type

		
		/// <summary>
		/// The date chosen in the form (returned as a string)
		/// </summary>
		public override string Value 
		{
			set 
			{
				try
				{
					DateTime d = DateTime.Parse(value);
					this.dtpick.Value = d;
					this.InitValue = this.Value;
				}
				catch (Exception)
				{
					return;
				}
			}
			get 
			{ 
				string s;
				DateTime d = this.dtpick.Value;
				s = d.ToString();
				
				return s;
			}
		}

		/// <summary>
		/// Sets and retrives a tag associated with the control
		/// </summary>
		public override object Tag
		{
			get{return this.dtpick.Tag;}
			set{this.dtpick.Tag = value;}
		} // Tag

		/// <summary>
		/// Set the parameter to be editable or not
		/// </summary>
		public override bool DisplayOnly
		{
			get
			{
				return ! this.dtpick.Enabled;
			}
			set
			{
				this.dtpick.Enabled = ! value;				
			}
		} // DisplayOnly


		/// <summary>
		/// Gets the control that allows the display and modifications by the user of the parameter's value
		/// </summary>
		public override Control FormControl {get{return this.dtpick;} }


		/// <summary>
		/// Sets optionnal elements for the current instance of a DateInput<br></br>
		/// Accepted arguments are:<br></br>
		/// key = "mandatory", value: "yes" to make the parameter mandatory<br></br>
		/// key = "readonly", value: "yes" to make the parameter not editable
		/// </summary>
		public override Hashtable Options
		{
			set
			{
				string val = null;
				this.myOptions = value;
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
						Mandatory = val == "yes";
					}
					if (value["readonly"] != null)
					{
						val = (string) value["readonly"];
						DisplayOnly = val == "yes";
					}
				}
			}
		} // Options


		/// <summary>
		/// Generates the HTML code for the Parameter
		/// </summary>
		/// <returns></returns>
		public override string BuildHTMLString()
		{
			string s;

			s = String.Format("<INPUT TYPE='TEXT' NAME='{0}' VALUE='{1}'>", this.myName, this.Value);
			return s;
		}


		/// <summary>
		/// Generates and returns a copy of this
		/// </summary>
		public override object Clone()
		{
			DateInput cl = new DateInput();
			cl.XmlDefinition = this.myDef;
			cl.Undefined = this.Undefined;
			cl.DisplayOnly = this.IsReadOnly;
			cl.Mandatory = this.Mandatory;
			cl.Value = this.dtpick.Value.ToString();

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
					xmlAttr.Value = String.Copy(this.Value);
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
                this.Value = item.Attributes[myName].Value;
			}
		} // RestoreValueFromItem
	} // DateInput class


    ////////////////////////////////////
    /// <summary>
    /// A class with properties for serializing/deserializing filter's criteria
    /// </summary>
    [Serializable]
    public class DateFilterArgs
    {
        /// <summary>
        /// The filter mode
        /// </summary>
        public DateFilterMode Mode;

        /// <summary>
        /// If the filter involves bounds or not
        /// </summary>
        public bool WithBounds;

        
        /// <summary>
        /// If the filtering result set must be inverted or not
        /// </summary>
        public bool Inverted;

        
        /// <summary>
        /// Optionally the filter with a number of days
        /// </summary>
        public int NbLastDays;

        
        /// <summary>
        /// If the filter as a range, its bounds
        /// </summary>
        public DateTime RangeStart;
        public DateTime RangeEnd;

        
        /// <summary>
        /// Constructor: default initialization of properties
        /// </summary>
        public DateFilterArgs()
        {
            this.Mode = DateFilterMode.Deactivated;           
            this.RangeStart = DateTime.Now;            
            this.RangeEnd = DateTime.Now;
        }
    } // Class: DateFilterArgs
} // Namespace
