using System;

using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

namespace Parameters
{
    /// <summary>
    /// Function prototypes to be implemented by those using the "OnStringFilter" event.
    /// </summary>
    /// <returns>The filtered string.</returns>
    public delegate string StringHandler(string val);
	
    /// <summary>
    /// Function prototypes to be implemented by those using the "OnXml" event.
    /// </summary>
    /// <param name="node">Xml descriptor node of base type (Text, Chart, Numeric, List, Status or Unlimited character field)</param>
    public delegate void XmlHandler(XmlNode node);

    #region Settings Enums
    /// <summary>
    /// User selectable enum for numeric parameters display modes
    /// </summary>
    [Serializable]
    public enum NumericFilterMode 
    {
        /// <summary>
        /// Regular value, but may be changed by handlers
        /// </summary>
        Deactivated=4,
        /// <summary>
        /// Display lesser values
        /// </summary>
        LessThan=3,
        /// <summary>
        /// Display greater values
        /// </summary>
        GreaterThan=2,
        /// <summary>
        /// Only display explicite value
        /// </summary>
        Exclusive=1,
        /// <summary>
        /// Display regular numerics
        /// </summary>
        Inclusive=0,
    }
    /// <summary>
    /// GUI elements selector for numeric parameters
    /// </summary>
    public enum NumericDisplay
    {
        /// <summary>
        /// Show editable text field
        /// </summary>
        Field=0,
        /// <summary>
        /// Show a slider
        /// </summary>
        Slider=1,
        /// <summary>
        /// Show hexadecimal display, read only
        /// </summary>
        Hexadecimal=2,
        /// <summary>
        /// Show a button
        /// </summary>
        Button=3,
        /// <summary>
        /// Show a gauge, read only
        /// </summary>
        Gauge=4
    }
    #endregion

    /// <summary>
    /// Basic parameter interface applicable for all standard and status message variables.
    /// </summary>
    public interface IParameter : ICloneable
    {
        /// <summary>
        /// hashed strings and references.
        /// </summary>
        Hashtable Options{get;set;}

        /// <summary>
        /// Method XmlDefinition
        /// </summary>
        /// <value>An XmlNode representing the parameters definition.</value>
        XmlNode XmlDefinition {get;set;}

        /// <summary>
        /// Method Name
        /// </summary>
        /// <value>display name.</value>
        string Name {get;set;}

        /// <summary>
        /// Method TypeName
        /// </summary>
        /// <value>Short name concatinating type/filter and length/display information.</value>
        string TypeName {get;}

        /// <summary>
        /// Method Description
        /// </summary>
        /// <value>Text describing this parameter.</value>
        string Description {set;get;}
        
        /// <summary>
        /// Method Unit
        /// </summary>
        /// <value>Text describing this parameters unit or its name for text areas.</value>
        string Hint {set;get;}

        /// <summary>
        /// Method Type
        /// </summary>
        /// <value>tooltype identifying interfaces implemented.</value>
        DataToolTypes Type {get;}

        /// <summary>
        /// The value's string representation.
        /// </summary>
        string Value {set; get;}

        /// <summary>
        /// Method IsMandatory
        /// </summary>
        /// <value>Marks whether or not any other program modules can handle this variable.</value>
        bool IsMandatory {set; get;}

        /// <summary>
        /// Method IsUndefined
        /// <value>If this variable contains data which can't be decoded by the descriptor file content, this flag will be true. Taken into regard for information only.</value>
        /// </summary>
        bool IsUndefined {get;}

        /// <summary>
        /// Method HasChanged
        /// </summary>
        /// <value>Returns weather or not this variable has changed since its initial creation or a former call of the SaveValue() method.</value>
        bool HasChanged {get;}

        /// <summary>
        /// Method UserSettings
        /// </summary>
        /// <value>Any serializable type for user defined properties of a multi line text field. (Unlimited).</value>
        object UserSettings {get;set;}

        /// <summary>
        /// Toggle between editable / fixed capability of map usage.
        /// </summary>
        bool DisplayOnly {get; set;}

        /// <summary>
        /// Tip points out unit, definition.
        /// </summary>
        ToolTip Tip    {set;get;}

        /// <summary>
        /// Method ContextMenu
        /// </summary>
        /// <value>Returns parameters context menue reference.</value>
        ContextMenuStrip ContextMenu {get;}

        /// <summary>
        /// Method FormControl
        /// </summary>
        /// <value>Returns parameters formcontrol reference.</value>
        Control  FormControl {get;}

		/// <summary>
		/// Gets the draw handler that should be used when OnPaint occurrs - a call back interface.
		/// </summary>
		BitmapHandler DrawHandler{get;}

        /// <summary>
        /// Call back string filter interface
        /// </summary>
        StringHandler TextHandler{get;}		

        /// <summary>
        /// Callback interface for xml description nodes
        /// </summary>
        XmlHandler XmlNodeHandler{get;}		

		/// <summary>
		/// Method BuildHTMLString
		/// </summary>
		/// <value>Returns this (UTF-8) compatible formated string for HTML and printing.</value>
		string BuildHTMLString();

        /// <summary>
        /// BuildLabel Builds trimmed representative for Name (System.Windows.Label) to use in SplitContainers etc.
        /// </summary>
        /// <param name="TypeFace">A string representing the convenient font family as stated in <see cref="System.Drawing.Font"/> constructor</param>
        /// <param name="Style">Represents the style to have enabled in <see cref="System.Drawing.Font"/></param>
        /// <param name="Size">Item label height in relative units as stated in <see cref="System.Drawing.FontStyle"/></param>
        /// <returns>A label control for this parameter.</returns>
        Control BuildLabel(string TypeFace,FontStyle Style,ushort Size);

        /// <summary>
        /// Method SaveValueInItem
        /// </summary>
        /// <param name="item">Save particular value properties (textual representation, DisplayMode,Position, etc.) in this file</param>
        void SaveValueInItem(XmlNode item);

        /// <summary>
        /// Method RestoreValueFromItem
        /// </summary>
        /// <param name="item">Restore previously saved value properties (textual representation, DisplayMode,Position, etc.) from this file</param>
        void RestoreValueFromItem(XmlNode item);
    }
}
