/*
 * Pairs an action with the XML node it targets; the constructor only stores both.
 */
using System;
using System.Xml;
using ToolInterfaces;
using DataToolBox;

namespace DataFrontEnd
{
	public class DropTriggerTargetInfo
	{
		public DataToolBox.Action Act;
		public XmlNode Target;

		public DropTriggerTargetInfo(DataToolBox.Action a,XmlNode n){
			Act=a;
			Target=n;
		}
	}
}
