using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace LogManager
{
	[Serializable()]
	public partial class LogBook : IDisposable
	{
		[NonSerialized]
		static private ArrayList MessageEvents = new ArrayList();
		[NonSerialized]
		private Thread captureThread;
		[NonSerialized]
		static private ArrayList Messages = ArrayList.Synchronized( new ArrayList() );
		[NonSerialized]
		private StreamWriter Writer;
		[NonSerialized]
		private FileStream LogStream;
	
		public String Name;
		
		// Variable implementing the OR function of Levels, of which the logbook is interested
		public int Levels;

		// Assumes that each action is carried out by only one entity. Variable determines the
		// Action under surveillance	
		public String ActionName;
		
		// Allows to spot only messages of one person or process
		public String Logger;
			
		// maximum size of log file
		public int MaxFileSize;
		
		public string LogFile;
		
		[NonSerialized()]
		private ListView List;
		[NonSerialized()]
		private int CurrentIndex = 0;
		[NonSerialized()]
		private EventWaitHandle ewh;
		public FileFormat LogFileFormat;
		public bool DirectToDisk;
		
		[NonSerialized]
		private EventWaitHandle WaitForLastMessages;

		// keeps all messages captured by this logbook
		[NonSerialized]
		private ArrayList CapturedMessages = null;
		
		// Flags to activate or terminate the logging process
		[NonSerialized]
		private bool Active = false;
		
		// Default values for messages
		[NonSerialized]
		private static String DefaultAuthor = "ZENROVEX";
		[NonSerialized]
		private static String DefaultAction = "";
		
		// Items contained in the visible list view control
		[NonSerialized]
		private ListViewItem[] ListViewCache = null;
		[NonSerialized]
		private static String[] ListViewImageKeys = {"INF","WAR","ERR","ACK","ASK"};
		[NonSerialized]
		private int CacheStart = 0;
		[NonSerialized]
		private int CacheEnd = 0;
						
		// Constructor
		public LogBook()
		{
			this.Name = null;
			this.Levels = 0;
			this.Logger     = null;
			this.ActionName = null;
			this.DirectToDisk = false;
			this.MaxFileSize = 0;
			this.LogFile = null;
			
			this.Writer = null;	
			this.ewh = null;
			this.captureThread = null;
			this.CapturedMessages = null;
			this.List = null;
			this.CurrentIndex = 0;
			this.Active = false;
			this.WaitForLastMessages = null;
			this.LogFileFormat = FileFormat.Xml;
		}		
		
		private void CaptureProcess()
		{
			// one round at least: a logbook closed before this thread ran still has its last messages written
			do
			{
				ewh.WaitOne();
				
				this.GetAllMessages();
				
				if( this.WaitForLastMessages != null )
					this.WaitForLastMessages.Set();
			}
			while( Active );
		}
		
		private void UpdateList()
		{
			// posted by the capture thread: the list may have been released since
			if( this.List != null )
				this.List.VirtualListSize = this.CapturedMessages.Count;
		}
				
		private void ClearList()
		{
			this.List.VirtualListSize = 0;
		}
		
		private void ListViewItemProvider( object sender, RetrieveVirtualItemEventArgs e )
		{
			// if there are items in the cache, item i in the list is equal to
			// cache item [ i - cachestart ]
			
			if( this.ListViewCache != null && e.ItemIndex >= CacheStart && e.ItemIndex <= CacheEnd )
			{
				int index = e.ItemIndex-CacheStart;
				
				e.Item = this.ListViewCache[index];
			}
			
			if( e.Item == null && this.CapturedMessages != null && e.ItemIndex < this.CapturedMessages.Count )
			{
				// Item not in cache ? No problem, let's BuildItem !!
				
				e.Item = this.BuildListItem( (LogMessage) this.CapturedMessages[e.ItemIndex] );
			}
		}
		
		
		private void ListViewCacheProvider( object sender, CacheVirtualItemsEventArgs e )
		{
			if( this.CapturedMessages != null )
			{
				int count = e.EndIndex - e.StartIndex + 1;
				int i;
				int indexToGet;
				
				// create cache items to improve performance
				this.ListViewCache = new ListViewItem[count];
				CacheEnd = e.EndIndex;
				
				for( i=0;i<count;i++ )
				{
					CacheStart = e.StartIndex;
					
					indexToGet = e.StartIndex+i;
					
					if( indexToGet < this.CapturedMessages.Count )
						this.ListViewCache[i] = this.BuildListItem( (LogMessage) this.CapturedMessages[indexToGet] );
					else
						break;
				}
			}			
		}
		
		private void ListViewSearchHandler( object sender, SearchForVirtualItemEventArgs e )
		{
			
		}
		
		public void Activate()
		{
			if( this.Active )
				// already activated, do nothing
				return;
			
			// the capture thread of an earlier activation ends first (Deactivate woke it)
			if( this.captureThread != null )
				this.captureThread.Join();
				
			if( this.DirectToDisk )
			{
				if( this.Writer == null )
				{
					if( File.Exists( this.LogFile ) )
						this.AttachToFile(this.LogFile);
					else
						this.DirectToDisk = false;
				}
			}
			
			// wait for an incoming message
			this.ewh = new EventWaitHandle( false, EventResetMode.AutoReset );
			lock( MessageEvents )
				MessageEvents.Add(ewh);
			
			// interrogate the message stack to get the new arrived one according
			// to our parameters
			captureThread = new Thread(new ThreadStart(this.CaptureProcess));
			// it ends with the program
			captureThread.IsBackground = true;
			
			if( Messages == null )
				this.CurrentIndex = 0;
			else
				this.CurrentIndex = Messages.Count;
			
			this.Active = true;
			captureThread.Start();
		}
		
		public void Deactivate()
		{
			this.Active = false;
			
			if( this.ewh != null )
			 	this.ewh.Set();
		}
				
		private void Close()
		{			
			// a logbook not active (never activated, or ended already) has nothing to close
			if( !this.Active )
				return;
			
			// wait for last messages to be written to file
			this.WaitForLastMessages= new EventWaitHandle( false,  EventResetMode.ManualReset);
			
			// deactivate the engine
			this.Deactivate();
			
			if( this.DirectToDisk )
			{
				this.WaitForLastMessages.WaitOne();
				
				// add footer to file
				if( this.LogFileFormat == FileFormat.Xml )
				{	
					this.Writer.WriteLine("</LOGBOOK>");
					this.Writer.Flush();;
				}
				
				// close the file
				
				this.Writer.Close();
				this.LogStream.Close();
				
			}	
		}
		
		public static void Add( ErrorLevel l, String Text )
		{
			LogMessage m = new LogMessage( l, Text );
			
			m.LoggedBy = DefaultAuthor;
			m.ActionName = DefaultAction;
			
			LogBook.Add(m);
		}

		public static void Add( ErrorLevel l, String Text, XmlNode Item )
		{
			LogMessage m = new LogMessage( l, Text, Item );
			
			m.LoggedBy = DefaultAuthor;
			m.ActionName = DefaultAction;
			
			LogBook.Add(m);
		}
		
		public static void Add( ErrorLevel l, String Text, XmlNode Item, String Help )
		{
			LogMessage m = new LogMessage( l, Text, Item, Help );
			
			m.LoggedBy = DefaultAuthor;
			m.ActionName = DefaultAction;
			
			LogBook.Add(m);
		}
				
		public static void Add( LogMessage m )
		{
			Messages.Add(m);
			
			// messages come from any thread, while other logbooks activate
			lock( MessageEvents )
				foreach( EventWaitHandle ewh in MessageEvents )
					ewh.Set();
		}
		
		public void SaveToDisk( String fileName )
		{			
			if( fileName.ToLower().EndsWith(".log") )
				this.SaveToText( fileName );
			else
				this.SaveToXml( fileName );
		}
		
		private void SaveToXml(String FileName)
		{
			FileStream FS = new FileStream( FileName, FileMode.Create);
			StreamWriter SW = null;
		
			if( FS != null )
			{
				SW = new StreamWriter(FS);
				
				SW.WriteLine( String.Format("<LOGBOOK NAME='{0}'>\n<DESCRIPTION>{1}</DESCRIPTION>", this.Name, this.GetDescription() ) );
									
				foreach(LogMessage m in this.CapturedMessages ?? new ArrayList() )
				{
					XmlNode item = this.FormatMessageForXml(m);
		
					if( item != null )
						SW.WriteLine( item.OuterXml );
				}
				
				// append log footer
				
				SW.WriteLine("</LOGBOOK>");
				
				// close the file
				
				SW.Flush();;
				SW.Close();
				FS.Close();
				
				SW.Dispose();
				FS.Dispose();
			}	
		}
		
		private void SaveToText(String FileName)
		{
			FileStream FS = new FileStream( FileName, FileMode.Create);
			StreamWriter SW = null;
		
			if( FS != null )
			{
				SW = new StreamWriter(FS);
					
				// append log
				
				foreach(LogMessage m in this.CapturedMessages ?? new ArrayList() )
					SW.WriteLine( LogBook.FormatMessageForDisk(m) );
				
				// close the file
				
				SW.Flush();;
				SW.Close();
				FS.Close();
				
				SW.Dispose();
				FS.Dispose();
				
			}	
		}
		
		public void Reset()
		{
			if( this.CapturedMessages != null )
				this.CapturedMessages.Clear();
			
			try
			{
				if( this.List != null )
					this.List.Invoke( new ILogBookEnvironment.ResetList( this.ClearList ) ) ;
			}
			catch( ThreadInterruptedException )
			{
				
			}
			
			if( this.DirectToDisk )
			{
				if( this.LogStream.Length > 0 )
					this.LogStream.SetLength(0);
			
				DetachFromFile();
			
				this.AttachToFile( this.LogFile );
			}
		}
		
		public void AttachToFile(String fileName)
		{
			String toReplace = null;
			
			this.DirectToDisk = false;
			
			try
			{
				this.LogStream = new FileStream(fileName, FileMode.OpenOrCreate);
			}
			catch( Exception )
			{
				return;
			}
			
			if( fileName.ToLower().EndsWith(".log") )
				this.LogFileFormat = FileFormat.Text;
			else
				this.LogFileFormat = FileFormat.Xml;
					
			// remove log footer from file if format is XML and the file ends with one (a file
			// that got only its header has none; a line ends with CR LF or LF alone)
			
			if( this.LogFileFormat == FileFormat.Xml && this.LogStream.Length > 0 )
			{
				byte[] tail = new byte[Math.Min(this.LogStream.Length, "</LOGBOOK>\r\n".Length)];
				this.LogStream.Seek( -tail.Length, SeekOrigin.End);
				this.LogStream.Read( tail, 0, tail.Length );
				toReplace = System.Text.Encoding.ASCII.GetString( tail );
				
				this.LogStream.Seek( toReplace.Contains("</LOGBOOK>") ? toReplace.IndexOf("</LOGBOOK>") - tail.Length : 0, SeekOrigin.End);
			}
			else
				this.LogStream.Seek( 0, SeekOrigin.End );
			
			this.LogFile = fileName;
			this.Writer = new StreamWriter( this.LogStream );
			this.DirectToDisk = true;
			
			// write header to file
			
			if( this.LogFileFormat == FileFormat.Xml && this.LogStream.Length == 0 )
				this.Writer.WriteLine( String.Format("<LOGBOOK NAME='{0}'>\n<DESCRIPTION>{1}</DESCRIPTION>", this.Name, this.GetDescription() ) );
		}
		
		public void DetachFromFile()
		{
			if( this.DirectToDisk )
			{				
				this.DirectToDisk = false;
				this.Writer.Close();
				
				this.Writer.Dispose();
				
				this.Writer = null;
				
				this.LogStream.Close();
				
				this.LogStream.Dispose();
				
				this.LogStream = null;
			}
		}
		
		public void AttachToListView(ListView lst)
		{
			this.List = lst;
			
			lst.VirtualMode = true;
						
			lst.Columns.Clear();
			lst.Columns.Add( "Date/Time", 200 );
			lst.Columns.Add( "Description", 400 );
			lst.Columns.Add( "Action", 200 );
			lst.Columns.Add( "Logged by", 200 );
			lst.Columns.Add( "Item concerned", 200 );
			lst.Columns.Add( "Help", 400 );
			
			lst.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.ListViewItemProvider);
			lst.CacheVirtualItems += new CacheVirtualItemsEventHandler(this.ListViewCacheProvider);
			lst.SearchForVirtualItem += new SearchForVirtualItemEventHandler(this.ListViewSearchHandler);
			
			if( this.CapturedMessages != null )
				lst.VirtualListSize = this.CapturedMessages.Count;
			else
				lst.VirtualListSize = 0;
		}
		
		public void ReleaseFromListView()
		{
			this.List = null;
		}
		
		public void GetAllMessages( int StartIndex )
		{
			this.CurrentIndex = StartIndex;
			
			this.GetAllMessages();
		}
		
		public void GetAllMessages()
		{
			LogMessage m = null;
			String toAppend = null;
			bool found;
			XmlNode item = null;
			
			while( this.CurrentIndex < Messages.Count )
			{	
				m = (LogMessage) Messages[this.CurrentIndex];

				if( m != null && (this.Levels & (int) m.Level) != 0 )
				{
					found = true;
					
					if( this.ActionName  != null &&
						this.ActionName != "" && this.ActionName != m.ActionName )
					{
						found = false;
					}
					
					if( found && this.Logger != null && this.Logger != "" && this.Logger != m.LoggedBy )
					{
						found = false;
					}
					
					if( found )
					{
						if( this.CapturedMessages == null )
							this.CapturedMessages = new ArrayList();

						this.CapturedMessages.Add(m);
						
						if( this.DirectToDisk )
						{
							toAppend = null;
							
							switch( this.LogFileFormat )
							{
								case FileFormat.Text :
									toAppend = LogBook.FormatMessageForDisk(m);
									break;
								default :
									item = this.FormatMessageForXml(m);
						
									if( item != null )
										toAppend = item.OuterXml;
									
									break;
							}
							
							if( toAppend != null && toAppend != "" )
							{
								this.Writer.WriteLine(toAppend);
								this.Writer.Flush();
							}
						}
						
					}	
				}
				
				this.CurrentIndex++;
			}
			
			// not waited for: the list's thread may wait for this one (a logbook closed there)
			if( this.List != null )
				this.List.BeginInvoke( new ILogBookEnvironment.UpdateList( this.UpdateList ));
		}
		
		public LogMessage GetMessage( int index )
		{
			if( this.CapturedMessages != null && index < this.CapturedMessages.Count)
				return (LogMessage)this.CapturedMessages[index];
			else
				return null;
		}
		
		public int GetSize()
		{
			if( this.CapturedMessages != null )
				return this.CapturedMessages.Count;
			else
				return 0;
		}
		
		public String GetDescription()
		{
			String Description = "This logbook shows the following message(s) : \n";
			
			if( ( this.Levels & (int) ErrorLevel.Error ) != 0)
				Description += "- Errors\n";
			if( ( this.Levels & (int) ErrorLevel.Info ) != 0)
				Description += "- Informations\n";
			if( ( this.Levels & (int) ErrorLevel.Warning ) != 0)
				Description += "- Warning\n";
			if( ( this.Levels & (int) ErrorLevel.Confirmation ) != 0)
				Description += "- Confirmations\n";
			if( ( this.Levels & (int) ErrorLevel.Question ) != 0)
				Description += "- Questions\n";
				
			if( !String.IsNullOrEmpty( this.Logger ) )
				Description += "logged by " + this.Logger;
			else
				Description += "logged by any process";
				
			if( !String.IsNullOrEmpty( this.ActionName ) )
				Description += " when performing " + this.ActionName;
			else
				Description += " when performing any action";
			
			Description += ".";
			
			if( this.DirectToDisk )
				Description += "\nMessages are saved directly to " + this.LogFile;
			
			return Description;
			
		}
		
		protected virtual void Dispose(bool disposing)
		{
		    if(disposing)
		    {
				this.Close();
		    }
		}
		
		#region Implementation of IDisposable
		public void Dispose()
		{
		    this.Dispose(true);
		    GC.SuppressFinalize(this);
		}
		#endregion
	}
}
