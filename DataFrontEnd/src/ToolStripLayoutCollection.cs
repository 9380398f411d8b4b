/*
 * Stores toolstrip layouts keyed by ToolStrip.Name, so strips sharing a name share one layout.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DataFrontEnd
{
	[Serializable]
	public class ToolStripLayoutCollection
	{
		private Hashtable Layouts;

		public ToolStripLayoutCollection()
		{
			Layouts=new Hashtable();
		}

		public ToolStripLayout GetLayout(ToolStrip ts){
			ToolStripLayout tsl=null;
			if(Layouts.ContainsKey(ts.Name))
				tsl=(ToolStripLayout)Layouts[ts.Name];
			return tsl;
		}

		/// <summary>
		/// Returns the stored layout or creates and stores a default one; GetLayout instead returns
		/// null when none exists.
		/// </summary>
		public ToolStripLayout AddLayout(ToolStrip ts){
			ToolStripLayout tsl=(ToolStripLayout)Layouts[ts.Name];
			if(tsl==null){
				tsl=new ToolStripLayout();
				Layouts[ts.Name]=tsl;}
			return tsl;
		}
	}
}
