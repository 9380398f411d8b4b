/*
 * Pairs an enumeration value string with a label string and a Checked flag, which the constructor
 * sets to false.
 */
using System;
using System.Windows.Forms;

namespace Parameters
{
  /// <summary>
  /// Enumeration value.
  /// </summary>
  [Serializable()]
  public class EnumValue
  {
    public string Value;
    public string Label;
    public bool Checked;
		
    public EnumValue(string value, string label)
    {
      Value = value;
      Label = label;
      Checked = false;			
    }
  }
}
