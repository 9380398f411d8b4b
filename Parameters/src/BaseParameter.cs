using System;

using System.Xml;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;


namespace Parameters
{
    /// 
    /// \brief Defines an object class that holds a data item.
    /// <summary>
    public class BaseParameter : IParameter
    {
        #region Fields
        /// <summary>
        /// 
        /// Counter to add an index to the name of the field
        /// </summary>
        protected static int Counter = 0;
        /// <summary>
        /// 
        /// Flag to set the data as Read Only
        /// </summary>
        protected bool IsReadOnly = false;
        /// <summary>
        /// 
        /// Flag to set the data as Mandatory
        /// </summary>
        protected bool Mandatory = false;
        /// <summary>
        /// 
        /// Flag to set the data as Undefined
        /// </summary>
        protected bool Undefined = true;
        /// <summary>
        /// 
        /// Initial Value Holder 
        /// </summary>
        protected string InitValue = "";
        /// <summary>
        /// 
        /// Type Name
        /// </summary>
        protected string type_name;
        /// <summary>
        /// 
        /// Tool Tip's Text
        /// </summary>
        protected string myHint = null;
        /// <summary>
        /// 
        /// Defines the value in terms of the datatool's type system.
        /// </summary>
        protected DataToolTypes myType = DataToolTypes.CMN_String;
        /// <summary>
        /// 
        /// Miscellaneous defining options. See ParameterManager.SetParameterOptions
        /// </summary>
        protected Hashtable myOptions = new Hashtable();
        /// <summary>
        /// 
        /// Context menu to enhance control
        /// </summary>
        protected ContextMenuStrip myMenu = null;
        /// <summary>
        /// 
        /// UI control representing the data value.
        /// </summary>
        protected TextBox myField;
        /// <summary>
        /// 
        /// XML node defining object
        /// </summary>
        protected XmlNode myDef;
        /// <summary>
        /// 
        /// Parameter full name
        /// </summary>
        protected string myName;
        /// <summary>
        /// 
        /// Parameters optional description
        /// </summary>
        protected string myDescr;
        /// <summary>
        /// 
        /// Control's draw (background) color
        /// </summary>
        protected Color myColor;
        /// <summary>
        /// 
        /// Parameters label tool tip
        /// </summary>
        protected ToolTip myTip = null;
        /// <summary>
        /// 
        /// Number of lines
        /// </summary>
        protected int myNumberOfLines = 0;
        /// <summary>
        /// 
        /// Maxmimum number of characters
        /// </summary>
        protected int myMaxNumberOfChars = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an instance of the class, with default initial values.
        /// </summary>
        /// 
        /// \brief creates an empty base data object.
        /// 
        /// <param name="initValue">  Initial value  </param>
        /// 
        /// <returns>  none  </returns> 
        /// 
        /// \ingroup parameters
        /// \sa (see also) The base class is the superclass for all the parameter specializations.
        /// 
        /// \verbatim EmbeddedDataObjectDoc.exp Data_Object_Example
        /// 
        /// \endverbatim  
        /// 
        public BaseParameter(string initValue)
            : this()
        {
            /// <summary>
            /// ensure initial value is set
            /// </summary>
            Value = initValue;
        }
        /// <summary>
        /// Creates an instance of the class, with default initial values.
        /// </summary>
        /// 
        /// \brief creates an empty base data object.
        /// 
        /// <returns>  none  </returns> 
        /// 
        /// \ingroup parameters
        /// \sa (see also) The base class is the superclass for all the parameter specializations.
        /// 
        /// \verbatim EmbeddedDataObjectDoc.exp Data_Object_Example
        /// 
        /// \endverbatim  
        /// 
        public BaseParameter()
        {
            InitObject();
        }

        private void InitObject()
        {
            /// <summary>
            /// set the default values
            /// </summary>
            myHint = null;
            Mandatory = false;
            Undefined = true;
            IsReadOnly = false;
            this.myOptions = new Hashtable();
            this.myMenu = null;
            myColor = Color.FromKnownColor(KnownColor.Window);
            myType = DataToolTypes.CMN_String;
            this.Tip = null;
            type_name = "STR";
            myField = new TextBox();
            int index = Counter++;
            myName = String.Format("PARAM{0}", index);
            myField.Name = myName;
            myField.Multiline = false;
            myField.TextChanged += new EventHandler(this.Field_OnChange);
            myField.Padding = new Padding(2, 2, 2, 2);
            myMaxNumberOfChars = 0;
            this.myNumberOfLines = 1;
        }
        #endregion

        private void Field_OnChange(object sender, EventArgs e)
        {
            /// <summary>
            /// ensure if mandatory values are set
            /// </summary>
            CheckStatus();
        }
        /// <summary>
        /// Updates the undefined flag and highlights a mandatory field that has no value.
        /// </summary>
        protected void CheckStatus()
        {
            Undefined = String.IsNullOrEmpty(myField.Text);
            if (Mandatory)
            {
                if (Undefined)
                {
                    myField.BackColor = Color.FromKnownColor(KnownColor.Salmon);
                }
                else
                {
                    myField.BackColor = myColor;
                }
            }
        }
        #region Properties
        /// <summary>
        /// Property: <c>NumberOfLines</c>  A representation of the number of lines used to display the parameter
        /// </summary>
        /// <value > takes a numeric value.</value>
        /// 
        public int NumberOfLines
        {
            get
            {
                return this.myNumberOfLines;
            }
            set
            {
                bool newMultiline = (value > 1) ? true : false;
                myField.Multiline = newMultiline;
                if (myField.Multiline)
                {
                    this.myNumberOfLines = value;
                    myField.Height = value * (myField.Font.Height + 2);
                    myField.AcceptsReturn = true;
                    myField.AcceptsTab = true;
                }
                else
                {
                    this.myNumberOfLines = 1;
                    myField.Height = myField.Font.Height;
                    myField.AcceptsReturn = false;
                    myField.AcceptsTab = false;
                }
            }
        }
        /// <summary>
        /// Property: <c>MaxNumberOfChars</c>  A representation of the maximum number of characters the parameter accepts
        /// </summary>
        /// <value > takes a numeric value.</value>
        /// 
        public int MaxNumberOfChars
        {
            get
            {
                return myMaxNumberOfChars;
            }
            set
            {
                if (value != myMaxNumberOfChars)
                {
                    myField.MaxLength = value;
                    myMaxNumberOfChars = value;
                }
            }
        }
        /// <summary>
        /// Property: <c>Options</c>  A representation of an ordered colection of key/value that can be accessed using the key
        /// </summary>
        /// <value > takes a collection object holding any options like mandatory or property.</value>
        /// 
        /// \brief An ordered collection of name/value pairs.
        /// 
        /// Options are any pertinent parameter settings. Typical options include mandatory = yes/no, readonly = yes/no
        /// 
        /// <returns> none  </returns> 
        /// 
        /// \ingroup Parameters
        public virtual Hashtable Options
        {
            get
            {
                return myOptions;
            }
            set
            {
                string option = null;
                this.myOptions = value;
                if (value == null)
                {
                    return;
                }
                if (value["mandatory"] != null)
                {
                    option = (string)value["mandatory"];
                    Mandatory = (option == "yes");
                }

                if (value["readonly"] != null)
                {
                    option = (string)value["readonly"];
                    this.DisplayOnly = (option == "yes");
                }
                if (value["lines"] != null)
                {
                    option = (string)value["lines"];
                    try
                    {
                        this.NumberOfLines = Int32.Parse(option);
                    }
                    catch (Exception)
                    {
                        this.NumberOfLines = 1;
                    }
                }

                if (value["length"] != null)
                {
                    option = (string)value["length"];
                    try
                    {
                        this.MaxNumberOfChars = Int32.Parse(option);
                    }
                    catch (Exception)
                    {
                        this.MaxNumberOfChars = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Property: <c>XmlDefinition</c>  A representation of the xml source that defines this parameter.
        /// </summary>
        /// <value > takes a Parameter XML object to fill all metric values.</value>
        /// 
        public virtual XmlNode XmlDefinition
        {
            get
            {
                return myDef;
            }
            set
            {
                myDef = value;
                if (value == null)
                {
                    /// <summary>
                    /// default values already set in the constructor
                    /// </summary>
                    return;
                }
                if (value.Attributes["NAME"] != null)
                {
                    myName = value.Attributes["NAME"].Value;
                    myField.Name = myName;
                }
                if (value.Attributes["TYPE"] != null)
                {
                    type_name = value.Attributes["TYPE"].Value;
                }
                if (value.Attributes["OPTIONS"] != null)
                {
                    ParametersManager.SetParameterOptions(this, value.Attributes["OPTIONS"].Value);
                }
                if (value.Attributes["DESC"] != null)
                {
                    myDescr = value.Attributes["DESC"].Value;
                }

                if (value.Attributes["DEFAULT_VALUE"] != null)
                {
                    Value = value.Attributes["DEFAULT_VALUE"].Value;
                }
                if (value.Attributes["HELP"] != null)
                {
                    myHint = value.Attributes["HELP"].Value;
                }
            }
        }
        /// <summary>
        /// Property: <c>Name</c>  A representation of the name of parameter.
        /// </summary>
        /// <value > takes a string value.</value>
        /// 
        public virtual string Name
        {
            get
            {
                return myName;
            }
            set
            {
                myName = value;
                myField.Name = value;
            }
        }
        /// <summary>
        /// Property: <c>Description</c>  A representation of the description of parameter.
        /// </summary>
        /// <value > takes a string value.</value>
        /// 
        public virtual string Description
        {
            get
            {
                return myDescr;
            }
            set
            {
                myDescr = value;
            }
        }
        /// <summary>
        /// Property: <c>Hint</c>  A representation of the short description to be displayed in the label's tool tip.
        /// </summary>
        /// <value > takes a string value.</value>
        /// 
        public virtual string Hint
        {
            get
            {
                return myHint;
            }
            set
            {
                myHint = value;
            }
        }
        /// <summary>
        /// Property: <c>Type</c>  A representation of parameter type.
        /// </summary>
        /// <value > takes a DataToolTypes value.</value>
        /// 
        public virtual DataToolTypes Type
        {
            get
            {
                return myType;
            }
        }
        public virtual string TypeName
        {
            get { return type_name; }
        }
        /// <summary>
        /// Property: <c>Value</c>  A representation of the value of the parameter.
        /// </summary>
        /// <value > takes a string value.</value>
        /// 
        public virtual string Value
        {
            get
            {
                return myField.Text;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    this.InitValue = value;
                    myField.Text = value;
                }
                else
                {
                    this.InitValue = "";
                    myField.Text = "";
                }
            }
        }
        /// <summary>
        /// Property: <c>Tip</c>  A representation of the label tooltip a tool that will display a small text banner with paramters help when the mouse hoovers over the data label .
        /// </summary>
        /// <value > takes a string value.</value>
        /// 
        public virtual ToolTip Tip
        {
            get
            {
                return myTip;
            }
            set
            {
                if (myTip != null && value != null && myTip != value)
                {
                    IDisposable disposetip = this.myTip;
                    if (disposetip != null)
                    {
                        disposetip.Dispose();
                    }
                }
                this.myTip = value;
            }
        }
        /// <summary>
        /// Property: <c>IsMandatory</c>  A representation flag that the value is mandatory.
        /// </summary>
        /// <value > takes a boolean value.</value>
        /// 
        public virtual bool IsMandatory
        {
            get
            {
                return Mandatory;
            }
            set
            {
                Mandatory = value;
            }
        }
        /// <summary>
        /// Property: <c>IsUndefined</c>  A representation flag that the value is not defined.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual bool IsUndefined
        {
            get
            {
                return Undefined;
            }
        }
        /// <summary>
        /// Property: <c>HasChanged</c>  A representation flag that the value has been changed by the user.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual bool HasChanged
        {
            get
            {
                return this.InitValue != this.Value;
            }
        }
        /// <summary>
        /// Property: <c>UserSettings</c>  A representation of the expected value of a parameter.
        /// </summary>
        /// <value > takes any object</value>
        /// 
        public virtual object UserSettings
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        /// <summary>
        /// Property: <c>Tag</c>  A representation of the tag associated with the contained Form Control.
        /// </summary>
        /// <value > takes any object</value>
        /// 
        public virtual object Tag
        {
            get
            {
                return myField.Tag;
            }
            set
            {
                myField.Tag = value;
            }
        }
        /// <summary>
        /// Property: <c>DisplayOnly</c>  A representation flag indicating true if the value cannot be changed by the user.
        /// </summary>
        /// <value > takes a boolean value.</value>
        /// 
        public virtual bool DisplayOnly
        {
            get
            {
                return IsReadOnly;
            }
            set
            {
                myField.Enabled = !value;
                IsReadOnly = value;
            }
        }
        /// <summary>
        /// Property: <c>ContextMenu</c>  A representation of the context menu associated with the parameter.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual ContextMenuStrip ContextMenu
        {
            get
            {
                return myMenu;
            }
        }
        /// <summary>
        /// Property: <c>FormControl</c>  A representation of the ui control associated with the parameter.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        /// \brief Provides the ui control for a specific parameter type.
        /// 
        ///
        /// <returns> Control  </returns> 
        /// 
        /// \ingroup Parameters  
        public virtual Control FormControl
        {
            get
            {
                return myField;
            }
        }
        /// <summary>
        /// Property: <c>DrawHandler</c>  A representation of a BitmapHandler associated with this parameter.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual BitmapHandler DrawHandler
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Property: <c>TextHandler</c>  A representation of a StringHandler associated with this parameter.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual StringHandler TextHandler
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Property: <c>XmlNodeHandler</c>  A representation of a XmlHandler associated with this parameter.
        /// </summary>
        /// <value > this property is read only.</value>
        /// 
        public virtual XmlHandler XmlNodeHandler
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region Methods
        static public Color HTMLToColor (string value)
        {
            byte[] tmparray = null;
            byte r,g,b;
            System.Text.ASCIIEncoding ae = null;
            r=0;
            g=0;
            b=0;
            tmparray = new byte[6];
            ae = new System.Text.ASCIIEncoding();
            // Reads the six characters after the first one, so the input needs at least seven characters
            // or GetBytes throws. Each character's position in hexa gives its digit value, so 'A' counts
            // as 10.
            int count = ae.GetBytes(value,1,6,tmparray,0);
            if (count == 6)
            {
                r = (byte) (Array.IndexOf(ColorInput.hexa,tmparray[0]) * 16 + Array.IndexOf(ColorInput.hexa,tmparray[1]));
                g = (byte) (Array.IndexOf(ColorInput.hexa,tmparray[2]) * 16 + Array.IndexOf(ColorInput.hexa,tmparray[3]));
                b = (byte) (Array.IndexOf(ColorInput.hexa,tmparray[4]) * 16 + Array.IndexOf(ColorInput.hexa,tmparray[5]));
            }
            return Color.FromArgb(r,g,b);
        }
        /// \brief Creates a control to represent the parameter
        ///
        /// The control created by this method should be passed to DataForm when 
        /// constructing a data entry form.
        /// 
        /// \param TypeFace font type 
        /// \param Style font style 
        /// \param Size font size
        /// 
        /// \throws None
        /// 
        /// \returns a Control
        /// 
        /// \remarks none
        public virtual Control BuildLabel(string TypeFace, FontStyle Style, UInt16 Size)
        {
            Label label = null;
            ResourceManager images = null;

            images = new ResourceManager("Parameters.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            label = new Label();
            label.Font = new Font(TypeFace, Size, Style);
            label.Text = myDescr;
            label.AutoSize = false;
            label.Padding = new System.Windows.Forms.Padding(4);
            if (Mandatory)
            {
                label.BackgroundImage = (Image)images.GetObject("labelbgmandatory");
            }
            else
            {
                label.BackgroundImage = (Image)images.GetObject("labelbg");
            }
            label.BackgroundImageLayout = ImageLayout.Stretch;
            return label;
        }
        /// \brief Creates a string representation of the parameter compliant to HTML standards
        ///
        /// \param none
        /// 
        /// \throws None
        /// 
        /// \returns a String
        /// 
        /// \remarks none
        public virtual string BuildHTMLString()
        {
            return String.Format("<INPUT TYPE='TEXT' NAME='{0}' VALUE='{1}'>", myField.Name, System.Net.WebUtility.HtmlEncode(myField.Text));
        }
        /// \brief Stores the value of the control in an attribute item of a node.
        ///
        /// \param item the node where to save attribute
        /// 
        /// \throws None
        /// 
        /// \returns None
        /// 
        /// \remarks Normally called by board's Storage method, which in turn is called by the data forms Build&Hide methods.
        public virtual void SaveValueInItem(XmlNode item)
        {
            XmlAttribute attitem = null;
            if (item == null)
            {
                return;
            }
            if (item.Attributes != null)
            {
                /// <summary>
                /// Check if attribute exists
                /// </summary>
                attitem = item.Attributes[myName];
                if (attitem == null)
                {
                    XmlDocument doc = item.OwnerDocument;
                    attitem = doc.CreateAttribute(myName);
                    item.Attributes.Append(attitem);
                }
                if (Value != null)
                {
                    attitem.Value = string.Copy(Value);
                }
                else
                {
                    attitem.Value = "";
                }
            }
        }
        /// \brief Restores the value of the control from an attribute item of a node.
        ///
        /// \param item the node where to read attribute
        /// 
        /// \throws None
        /// 
        /// \returns None
        /// 
        /// \remarks Normally called by board's Retrieval method, which in turn is called by the data forms Display method.
        public virtual void RestoreValueFromItem(XmlNode item)
        {
            if (item == null)
            {
                return;
            }
            if (item.Attributes != null)
            {
                if (item.Attributes[myName] != null)
                {
                    Value = item.Attributes[myName].Value;
                }
            }
        }
        #endregion
        /// <summary>
        /// Clone (deep copy) the object
        /// </summary>
        public virtual object Clone()
        {
            BaseParameter result = new BaseParameter();
            result.myMaxNumberOfChars = this.myMaxNumberOfChars;
            result.myNumberOfLines = this.myNumberOfLines;
            result.XmlDefinition = this.myDef;
            result.Undefined = this.Undefined;
            result.DisplayOnly = this.IsReadOnly;
            result.Mandatory = this.Mandatory;
            result.Value = this.myField.Text;
            result.myColor = this.myColor;
            if (this.myField.Name != null)
            {
                result.myName = (string)myField.Name.Clone();
                result.myField.Name = result.myName;
            }
            if (this.myDescr != null)
            {
                result.myDescr = (string)myDescr.Clone();
            }
            if (this.myHint != null)
            {
                result.myHint = (string)this.myHint.Clone();
            }
            result.myType = this.myType;
            result.myMenu = this.myMenu;
            result.myDef = this.myDef;
            return result;
        }
    }
}
