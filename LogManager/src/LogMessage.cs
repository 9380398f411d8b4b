using System;
using System.Drawing;
using System.Xml;
using Parameters;

namespace LogManager
{
	/// <summary>
	/// A message recorded by LogBook.Add. The item concerned is kept as its path, so that the message
	/// can be serialized with the logbooks and the answering machine.
	/// </summary>
	[Serializable()]
	public class LogMessage
	{
		public ErrorLevel Level;
		public DateTime Date;
		public String Text;
		public String Item;
		public String Help;
		public String LoggedBy;
		public String ActionName;
		// answer given to a Question or a Confirmation
		public String Answer;
		// true when the message was shown to the user
		public bool Displayed;
		public Color ForeColor;
		public Color BackColor;
		// the field a Question asks for
		[NonSerialized]
		public IParameter Parameter;
		
		public LogMessage( ErrorLevel l, String Text )
			: this( l, Text, null, null )
		{
		}
		
		public LogMessage( ErrorLevel l, String Text, XmlNode Item )
			: this( l, Text, Item, null )
		{
		}
		
		public LogMessage( ErrorLevel l, String Text, XmlNode Item, String Help )
		{
			this.Level = l;
			this.Date = DateTime.Now;
			this.Text = Text;
			this.Item = ( Item != null ) ? ItemPath(Item) : null;
			this.Help = Help;
		}
		
		// index of the level in the image lists (INF, WAR, ERR, ACK, ASK)
		public int ImageIndex()
		{
			return Array.IndexOf( Enum.GetValues( typeof(LogManager.ErrorLevel) ), this.Level );
		}
		
		// \\root\parent\item, each item named by its first attribute
		private static String ItemPath( XmlNode Item )
		{
			String name = ( Item.Attributes != null && Item.Attributes.Count > 0 ) ? Item.Attributes[0].Value : "?";
			
			if( Item.ParentNode != null && Item.ParentNode.NodeType == XmlNodeType.Element )
				return ItemPath( Item.ParentNode ) + "\\" + name;
			return "\\\\" + name;
		}
	}
	
	[Serializable()]
	public class InfoMessage : LogMessage
	{
		public InfoMessage( String Text ) : base( LogManager.ErrorLevel.Info, Text ) {}
		public InfoMessage( String Text, XmlNode Item ) : base( LogManager.ErrorLevel.Info, Text, Item ) {}
		public InfoMessage( String Text, XmlNode Item, String Help ) : base( LogManager.ErrorLevel.Info, Text, Item, Help ) {}
	}
	
	[Serializable()]
	public class WarningMessage : LogMessage
	{
		public WarningMessage( String Text ) : base( LogManager.ErrorLevel.Warning, Text ) {}
		public WarningMessage( String Text, XmlNode Item ) : base( LogManager.ErrorLevel.Warning, Text, Item ) {}
		public WarningMessage( String Text, XmlNode Item, String Help ) : base( LogManager.ErrorLevel.Warning, Text, Item, Help ) {}
	}
	
	[Serializable()]
	public class ErrorMessage : LogMessage
	{
		public ErrorMessage( String Text ) : base( LogManager.ErrorLevel.Error, Text ) {}
		public ErrorMessage( String Text, XmlNode Item ) : base( LogManager.ErrorLevel.Error, Text, Item ) {}
		public ErrorMessage( String Text, XmlNode Item, String Help ) : base( LogManager.ErrorLevel.Error, Text, Item, Help ) {}
	}
	
	[Serializable()]
	public class Question : LogMessage
	{
		public Question( String Question, IParameter Param )
			: base( LogManager.ErrorLevel.Question, Question )
		{
			this.Parameter = Param;
		}
	}
	
	[Serializable()]
	public class Confirmation : LogMessage
	{
		public Confirmation( String Question, String Help )
			: base( LogManager.ErrorLevel.Confirmation, Question, null, Help )
		{
		}
	}
}
