/*
 * Serializable per-toolstrip display setting: whether the strip is visible and how its items show
 * icon and text. ApplyLayout pushes both onto a ToolStrip, setting the image scaling size and the
 * display style of each item present at that moment; items added afterwards keep their own style.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DataToolBox;
using ToolInterfaces;
using Parameters;

namespace DataFrontEnd
{
	[Serializable]
	public class ToolStripLayout
	{
		public ToolStripStyle Style;
		public bool Visible;

		public ToolStripLayout()
		{
			Visible=true;
			Style=ToolStripStyle.IconAndText;
		}

		public void ApplyLayout(ToolStrip ts){
			ts.Visible=Visible;
			// A style outside these cases changes only visibility.
			switch(Style){
				case ToolStripStyle.TextOnly:
					ts.ImageScalingSize=new Size(16,16);
					foreach(ToolStripItem tsi in ts.Items)
							tsi.DisplayStyle=ToolStripItemDisplayStyle.Text;
					break;
				case ToolStripStyle.IconOnly:
					ts.ImageScalingSize=new Size(16,16);
					foreach(ToolStripItem tsi in ts.Items)
							tsi.DisplayStyle=ToolStripItemDisplayStyle.Image;
					break;
				// The default style: 16-pixel images placed before the text.
				case ToolStripStyle.IconAndText:
					ts.ImageScalingSize=new Size(16,16);
					foreach(ToolStripItem tsi in ts.Items){
							tsi.TextImageRelation=TextImageRelation.ImageBeforeText;
							tsi.DisplayStyle=ToolStripItemDisplayStyle.ImageAndText;}
					break;
				case ToolStripStyle.IconAboveText:
					// Icons above text get larger scaling: 20 pixels here, 25 for BigIcon, which
					// otherwise matches this case.
					ts.ImageScalingSize=new Size(20,20);
					foreach(ToolStripItem tsi in ts.Items){
							tsi.TextImageRelation=TextImageRelation.ImageAboveText;
							tsi.DisplayStyle=ToolStripItemDisplayStyle.ImageAndText;}
					break;
				case ToolStripStyle.BigIcon:
					ts.ImageScalingSize=new Size(25,25);
					foreach(ToolStripItem tsi in ts.Items){
							tsi.TextImageRelation=TextImageRelation.ImageAboveText;
							tsi.DisplayStyle=ToolStripItemDisplayStyle.ImageAndText;}
					break;
			}
		}
	}
}
