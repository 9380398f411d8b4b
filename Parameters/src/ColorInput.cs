/*
 * Colour parameter shown as a bordered label whose background is the colour and whose text is its
 * #RRGGBB code. Every colour change goes through the Value setter, which parses the code, repaints
 * the label and rewrites the text in canonical form, so the label text is the stored value. The
 * XML definition sets the name, description, help text and default value. SaveValueInItem and
 * RestoreValueFromItem move the value into and out of an attribute named after the parameter.
 * Static helpers convert between Color and the code using the hexa digit table built in the static
 * constructor.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Parameters
{
  /// <summary>
  /// Summary description for ColorInput.
  /// </summary>
  public class ColorInput : BaseParameter
  {
    Label lbl;
    Panel pnl;
    BitmapHandler my_hdl;
    /// <summary>
    /// Drawing callback exposed through DrawHandler. It sets the value from val and returns a w by
    /// h bitmap filled with the resulting colour, or null when either size is zero.
    /// </summary>
    Image BitmapMaker (string val, int w, int h)
    {
    Bitmap bmp;
    Graphics g;
    if ((w == 0)||(h == 0))
      {
      return null;
    }
    // Dessin ....
    bmp = new Bitmap(w, h);
    g = Graphics.FromImage(bmp);
    // remplir le rectangle de la couleur du mot
    Value = val;
    g.FillRectangle(new SolidBrush(lbl.BackColor),0,0,w,h);
    return bmp;
    }

    void ColorFieldClick(object sender, System.EventArgs e)
    {
      ColorDialog frm;
      Color color;
      DialogResult dr;

      // Read-only parameters ignore clicks, and a cancelled dialog leaves the value unchanged.
      if (this.IsReadOnly) return;
      frm = new ColorDialog();
      dr = frm.ShowDialog();
      if (dr == DialogResult.OK) 
      {
        color = frm.Color;
        this.Value = ColorToHTML(color);
      }

    }
    public ColorInput()
    {
      this.lbl = new Label();
      lbl.Dock = DockStyle.Fill;
      lbl.AutoSize = false;
      lbl.Height = 25;
      lbl.Text = "#FFFFFF";
      lbl.BackColor = Color.White;
      lbl.TextAlign = ContentAlignment.MiddleCenter;
      lbl.BorderStyle = BorderStyle.FixedSingle;
      lbl.Click += new EventHandler(ColorFieldClick);
      my_hdl = new BitmapHandler(this.BitmapMaker);
    }

    public override XmlNode XmlDefinition
    {
      set
      {
        myDef = value;
        if (value == null) return;
        if (value.Attributes["NAME"] != null)
          myName = value.Attributes["NAME"].Value;
        if (value.Attributes["DESC"] != null)
          myDescr = value.Attributes["DESC"].Value;
             if (value.Attributes["DEFAULT_VALUE"] != null)
               this.Value = value.Attributes["DEFAULT_VALUE"].Value;
             if (value.Attributes["OPTIONS"] != null)
               ParametersManager.SetParameterOptions(this,value.Attributes["OPTIONS"].Value);
             if (value.Attributes["HELP"] != null)
               myHint =	value.Attributes["HELP"].Value;  
      }  
    }

    public override DataToolTypes Type
    {
      get
      {
        return DataToolTypes.CMN_Color;
      }
    }
    public override string Value 
    {
      get
      {
      return lbl.Text;
      }
      set
      {
        if (! string.IsNullOrEmpty(value))
          lbl.BackColor = ColorInput.HTMLToColor(value);
      else
        lbl.BackColor = Color.White;
      // The text is regenerated from the parsed colour. For example, "#1A2B3C" gives BackColor
      // (26, 43, 60) and the same text, and its dark test of 1+2+3=6 switches the foreground to
      // white for contrast.
      lbl.Text = ColorToHTML(this.lbl.BackColor);
      if (ColorInput.IsDark(this.lbl.BackColor))
        lbl.ForeColor = Color.White;
      else
        lbl.ForeColor = Color.Black;
      }
    }
    public override object Tag
    {
      get
      {
        return lbl.Tag;
      }
      set
      {
        lbl.Tag = value;
      }
    }
    public override Control FormControl
    {
      get
      {
        return lbl;
      }
    }

    public override BitmapHandler DrawHandler
    {
      get
      {
        return this.my_hdl;
      }
    }
    public override string BuildHTMLString() 
    {
      string ts = String.Format(
        "<INPUT TYPE='TEXTBOX' NAME='{0}' VALUE='{1}'>",
        this.myName, this.lbl.Text);
      return ts;
    }
    public override object Clone() 
    {
      ColorInput tmp = new ColorInput();
      // Setting XmlDefinition reapplies the default value and options, so the current value is
      // copied afterwards to override them.
      tmp.XmlDefinition = myDef;
      tmp.Undefined = this.Undefined;
      tmp.DisplayOnly = this.IsReadOnly;
      tmp.Mandatory = this.Mandatory;
      tmp.Value = lbl.Text;
      if (myName != null) tmp.myName = (string) myName.Clone(); ;
      if (myDescr != null) tmp.myDescr = (string) myDescr.Clone();
      if (myHint != null) tmp.myHint = (string) myHint.Clone();
      tmp.myType = this.myType;
      tmp.myMenu = this.myMenu;
      tmp.myDef = this.myDef;
      return tmp;
    }
    public override void SaveValueInItem(XmlNode item) 
    {
      XmlAttribute att = null;
      XmlDocument doc = null;
      if (item == null) return;
      if (item.Attributes == null) return;
      // When the attribute is missing it is created on the item's owner document, so a later
      // RestoreValueFromItem finds it under the same name.
      att = item.Attributes[this.myName];
      if (att == null)
      {
        doc = item.OwnerDocument;
        att = doc.CreateAttribute(this.myName); 
        item.Attributes.Append(att);
      }
      if (this.Value != null)
        att.Value = string.Copy(this.Value);
      else
        att.Value = "";
    
    }

    public override void RestoreValueFromItem(XmlNode item)
    {
      if (item == null) return;
      if (item.Attributes == null) return;
      // Items without the attribute leave the current value untouched.
      if (item.Attributes[myName] == null) return;
      this.Value = item.Attributes[myName].Value;
    }
    static private string ColorToHTML(Color col)
    {
      int argb;
      byte r=0;
      byte g=0;
      byte b=0;
      byte l=0;
      byte k=0;
      byte j=0;
      ASCIIEncoding encode=null;
      byte[] tmparray = null;

      // Each of the six low nibbles of the ARGB value indexes hexa, with alpha ignored, giving one
      // uppercase digit per nibble; for example, red 255 yields "FF".
      argb = col.ToArgb();
      r = (byte) ((argb & 0x00F00000)>>20);
      g = (byte) ((argb & 0x000F0000)>>16);
      b = (byte) ((argb & 0x0000F000)>>12);
      l = (byte) ((argb & 0x00000F00)>>8);
      k = (byte) ((argb & 0x000000F0)>>4);
      j = (byte) ((argb & 0x0000000F));
      tmparray = new byte[7];
      tmparray[0] = (byte) '#';
      tmparray[1] = hexa[r];
      tmparray[2] = hexa[g];
      tmparray[3] = hexa[b];
      tmparray[4] = hexa[l];
      tmparray[5] = hexa[k];
      tmparray[6] = hexa[j];
      encode = new System.Text.ASCIIEncoding();
      return encode.GetString(tmparray,0,7);
    }
    static private bool IsDark(Color col)
    {
      int argb;
      byte r=0;
      byte g=0;
      byte b=0;

      argb = col.ToArgb();
      // Uses only the high nibble of each channel, each from 0 to 15. The colour is dark when the
      // three sum to less than 20, so #303030 (3+3+3=9) is dark and #808080 (24) is not.
      r = (byte) ((argb & 0x00F00000)>>20);
      g = (byte) ((argb & 0x0000F000)>>12);
      b = (byte) ((argb & 0x000000F0)>>4);
      return (r+g+b < 20);
    }
    static internal byte[] hexa;

    static ColorInput()
    {
      hexa = new byte[16];
      hexa[0] = (byte) '0';
      hexa[1] = (byte) '1';
      hexa[2] = (byte) '2';
      hexa[3] = (byte) '3';
      hexa[4] = (byte) '4';
      hexa[5] = (byte) '5';
      hexa[6] = (byte) '6';
      hexa[7] = (byte) '7';
      hexa[8] = (byte) '8';
      hexa[9] = (byte) '9';
      hexa[10] = (byte) 'A';
      hexa[11] = (byte) 'B';
      hexa[12] = (byte) 'C';
      hexa[13] = (byte) 'D';
      hexa[14] = (byte) 'E';
      hexa[15] = (byte) 'F';
    }
  }
}
