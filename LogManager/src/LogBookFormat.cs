/*
 * Renders a LogMessage as a tab-separated .log line, a MESSAGE XML element or a list view row. The
 * text line and the list row take the level's image key from ListViewImageKeys at ImageIndex.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LogManager
{
	// How a LogBook shows a message: in its list view, in a text (.log) file or in an XML file.
	public partial class LogBook
	{
		public static String FormatMessageForDisk( LogMessage m )
		{
			// Eight tab-separated fields in fixed order; null strings print as empty, and the date
			// uses the current culture's default format.
			return String.Format( "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", m.Date, ListViewImageKeys[m.ImageIndex()],
				m.Text, m.ActionName, m.LoggedBy, m.Item, m.Help, m.Answer );
		}
		
		public XmlNode FormatMessageForXml( LogMessage m )
		{
			// The element belongs to a new XmlDocument, so it must be imported before it is added
			// to another document.
			XmlElement item = new XmlDocument().CreateElement("MESSAGE");
			
			item.SetAttribute( "LEVEL", m.Level.ToString() );
			// The s format writes a sortable date that does not depend on the culture, unlike the
			// text file.
			item.SetAttribute( "DATE", m.Date.ToString("s") );
			item.SetAttribute( "ACTION", m.ActionName );
			item.SetAttribute( "LOGGEDBY", m.LoggedBy );
			item.SetAttribute( "ITEM", m.Item );
			item.SetAttribute( "HELP", m.Help );
			item.SetAttribute( "ANSWER", m.Answer );
			item.InnerText = m.Text;
			return item;
		}
		
		private ListViewItem BuildListItem( LogMessage m )
		{
			// Six columns, leaving out the answer.
			ListViewItem item = new ListViewItem( new String[] { m.Date.ToString(), m.Text, m.ActionName, m.LoggedBy, m.Item, m.Help },
				ListViewImageKeys[m.ImageIndex()] );
			
			// Empty colors keep the list view's defaults.
			if( !m.ForeColor.IsEmpty )
				item.ForeColor = m.ForeColor;
			if( !m.BackColor.IsEmpty )
				item.BackColor = m.BackColor;
			return item;
		}
	}
}
