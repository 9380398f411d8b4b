/*
 * Plain data holder that pairs a button type with a data manager and the XML nodes the button acts
 * on, with no behaviour of its own.
 */
using System;
using System.Xml;
using DataToolBox;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using LogManager;

namespace DataFrontEnd
{
	public class ButtonInfo
	{
		public ButtonTypes Type;
		public DataManager Manager;
		public XmlNode TargetModel;
		public string TargetNodeName;
		public XmlNode Item;
	}
}
