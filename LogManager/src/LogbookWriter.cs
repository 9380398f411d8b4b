using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.Drawing;
using Parameters;

namespace LogManager
{
	/// <summary>
	/// LogbookWriter provides an easy way to record messages in a logbook or ensure they will be shown to the user.
	/// It features two modes : save mode and query mode.
	/// In save mode, messages are simply saved in a logbook.
	/// 
	/// In query mode, messages are checked against a set of saved ones. If a similar one is found, the associated answer
	/// (that the user may have chosen) is simply returned to the caller. If not, the message is displayed in a modal
	/// dialog box, the saved and recorded in the associated logbook.
	/// 
	/// One method is provided in save mode for each type of LogMessage, as well as methods ShowInfo, ShowWarning and ShowError
	/// which also display the message in a message box.
	/// </summary>
	public class LogbookWriter: LogManager.ILogbookWriter
	{
		private bool Quiet;
		private bool UseAutoReply;
		private static AnsweringMachine AutoReply = null;
		
		/// <summary>
		/// Author is the 'LoggedBy' field of the message.
		/// </summary>
		public string Author;
		/// <summary>
		/// ActionName is the 'ActionName' field of the message.
		/// </summary>
		public string ActionName;
		/// <summary>
		/// If OutputToConsole is true, a textual representation of each message is written
		/// in the standard output stream.
		/// </summary>
		public bool OutputToConsole;
		
		private void Ack(LogMessage m)
		{
			MessageBoxIcon Ic = default(MessageBoxIcon);
			m.Displayed = Quiet? false: true;
			Save(m);
			if (!Quiet)
			{
				switch (m.Level)
				{
					case ErrorLevel.Error:
						Ic = MessageBoxIcon.Error;
						break;
					case ErrorLevel.Warning:
						Ic = MessageBoxIcon.Warning;
						break;
					case ErrorLevel.Info:
						Ic = MessageBoxIcon.Information;
						break;
				}
				MessageBox.Show(m.Text, m.LoggedBy, MessageBoxButtons.OK, Ic);
			}
		}
		
		private void Save(LogMessage m)
		{
			m.LoggedBy = Author;
			m.ActionName = ActionName;
			LogBook.Add(m);
			if (OutputToConsole)
			{
				Console.WriteLine(LogBook.FormatMessageForDisk(m));
			}
		}
		
		/// <summary>
		/// Create a default LogbookWriter object. All system are disabled (no console, no auto reply, no supression of modal boxes).
		/// </summary>
		public LogbookWriter()
		{
			Quiet = false;
			UseAutoReply = false;
			OutputToConsole = false;
		}
		
		/// <summary>
		/// If 'active' is false, messages are displayed as normal modal message boxes. If true, they are hidden.
		/// </summary>
		public virtual void SetQuietMode(bool active)
		{
			Quiet = active;
		}
		
		/// <summary>
		/// Save an InfoMessage having 'Text' as description into the LogBook.
		/// </summary>
		public virtual void WriteInfo(string Text)
		{
			InfoMessage m = new InfoMessage(Text);
			Save(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description and 'Item' as item path into the LogBook.
		/// </summary>
		public virtual void WriteInfo(string Text, XmlNode Item)
		{
			InfoMessage m = new InfoMessage(Text, Item);
			Save(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook.
		/// </summary>
		public virtual void WriteInfo(string Text, XmlNode Item, string Help)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			Save(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path, 'Help' as help message and a color for the text into the LogBook.
		/// </summary>
		public virtual void WriteInfo(string Text, XmlNode Item, string Help, Color fc)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			m.ForeColor = fc;
			Save(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook.
		/// </summary>
		public virtual void WriteInfo(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Save(m);
		}
		/// <summary>
		/// Save a WarningMessage having 'Text' as description into the LogBook.
		/// </summary>
		public virtual void WriteWarning(string Text)
		{
			WarningMessage m = new WarningMessage(Text);
			Save(m);
		}
		/// <summary>
		/// Save a WarningMessage having 'Text' as description and 'Item' as item path into the LogBook.
		/// </summary>
		public virtual void WriteWarning(string Text, XmlNode Item)
		{
			WarningMessage m = new WarningMessage(Text, Item);
			Save(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook.
		/// </summary>
		public virtual void WriteWarning(string Text, XmlNode Item, string Help)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			Save(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path, 'Help' as help message and a color for the text into the LogBook.
		/// </summary>
		public virtual void WriteWarning(string Text, XmlNode Item, string Help, Color fc)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			m.ForeColor = fc;
			Save(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook.
		/// </summary>
		public virtual void WriteWarning(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Save(m);
		}
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description into the LogBook.
		/// </summary>
		public virtual void WriteError(string Text)
		{
			ErrorMessage m = new ErrorMessage(Text);
			Save(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description and 'Item' as item path into the LogBook.
		/// </summary>
		public virtual void WriteError(string Text, XmlNode Item)
		{
			ErrorMessage m = new ErrorMessage(Text, Item);
			Save(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook.
		/// </summary>
		public virtual void WriteError(string Text, XmlNode Item, string Help)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			Save(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path, 'Help' as help message and a color for the text into the LogBook.
		/// </summary>
		public virtual void WriteError(string Text, XmlNode Item, string Help, Color fc)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			m.ForeColor = fc;
			Save(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook.
		/// </summary>
		public virtual void WriteError(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Save(m);
		}
		
		/// <summary>
		/// Save an InfoMessage having 'Text' as description into the LogBook, then displays it in an information message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowInfo(string Text)
		{
			InfoMessage m = new InfoMessage(Text);
			Ack(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description and 'Item' as item path into the LogBook, then displays it in an information message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowInfo(string Text, XmlNode Item)
		{
			InfoMessage m = new InfoMessage(Text, Item);
			Ack(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook, then displays it in an information message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowInfo(string Text, XmlNode Item, string Help)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			Ack(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path, 'Help' as help message and a color for the text into the LogBook, then displays it in an information message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowInfo(string Text, XmlNode Item, string Help, Color fc)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			m.ForeColor = fc;
			Ack(m);
		}
		/// <summary>
		/// Save an InfoMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook, then displays it in an information message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowInfo(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			InfoMessage m = new InfoMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Ack(m);
		}
		/// <summary>
		/// Save a WarningMessage having 'Text' as description into the LogBook, then displays it in a warning message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowWarning(string Text)
		{
			WarningMessage m = new WarningMessage(Text);
			Ack(m);
		}
		/// <summary>
		/// Save a WarningMessage having 'Text' as description and 'Item' as item path into the LogBook, then displays it in a warning message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowWarning(string Text, XmlNode Item)
		{
			WarningMessage m = new WarningMessage(Text, Item);
			Ack(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook, then displays it in a warning message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowWarning(string Text, XmlNode Item, string Help)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			Ack(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path, 'Help' as help message and a color for the text into the LogBook, then displays it in a warning message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowWarning(string Text, XmlNode Item, string Help, Color fc)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			m.ForeColor = fc;
			Ack(m);
		}
		
		/// <summary>
		/// Save a WarningMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook, then displays it in a warning message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowWarning(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			WarningMessage m = new WarningMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Ack(m);
		}
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description into the LogBook, then displays it in an error message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowError(string Text)
		{
			ErrorMessage m = new ErrorMessage(Text);
			Ack(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description and 'Item' as item path into the LogBook, then displays it in an error message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowError(string Text, XmlNode Item)
		{
			ErrorMessage m = new ErrorMessage(Text, Item);
			Ack(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path and 'Help' as help message into the LogBook, then displays it in an error message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowError(string Text, XmlNode Item, string Help)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			Ack(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text into the LogBook, then displays it in an error message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowError(string Text, XmlNode Item, string Help, Color fc)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			m.ForeColor = fc;
			Ack(m);
		}
		
		/// <summary>
		/// Save a ErrorMessage having 'Text' as description, 'Item' as item path and 'Help' as help message, a color for the text and a color for the item area in the tree into the LogBook, then displays it in an error message box unless quiet mode is active.
		/// </summary>
		public virtual void ShowError(string Text, XmlNode Item, string Help, Color fc, Color bc)
		{
			ErrorMessage m = new ErrorMessage(Text, Item, Help);
			m.ForeColor = fc;
			m.BackColor = bc;
			Ack(m);
		}
		
		/// <summary>
		/// Search the saved answers for matching one. If got : return it. Otherwise display a modal window asking for an answer and save it.
		/// </summary>
		public virtual DialogResult Query(string Question, IParameter Param)
		{
			Question q = null;
			DialogResult rep = default(DialogResult);
			string Ans = null;
			q = new Question(Question, Param);
			q.LoggedBy = Author;
			q.ActionName = ActionName;
			rep = DialogResult.Cancel;
			if (UseAutoReply)
			{
				Ans = AutoReply.Answer(q);
			}
			if (!(Ans == null))
			{
				q.Answer = Ans;
				Param.Value = Ans;
				rep = DialogResult.OK;
			}
			else
			{
				QueryBox Dlg = new QueryBox(q, UseAutoReply);
				q.Displayed = true;
				rep = Dlg.ShowDialog();
				if (rep == DialogResult.Cancel)
				{
					q.Answer = "CANCELLED";
				}
				else
				{
					q.Answer = q.Parameter.Value;
					if (rep == DialogResult.Yes)
						AutoReply.AddAnswer(q);
					rep = DialogResult.OK;
				}
			}
			LogBook.Add(q);
			return rep;
		}
		
		public virtual DialogResult Confirm(string Question)
		{
			 return Confirm(Question, null);
		}
		
		/// <summary>
		/// Search the saved answers for matching one. If got : return it. Otherwise display a modal window asking for an confirmation and save it.
		/// </summary>
		public virtual DialogResult Confirm(string Question, string Help)
		{
			Confirmation q = null;
			DialogResult rep = default(DialogResult);
			string Ans = null;
			q = new Confirmation(Question, Help);
			q.LoggedBy = Author;
			q.ActionName = ActionName;
			rep = DialogResult.Cancel;
			if (UseAutoReply)
			{
				Ans = AutoReply.Answer(q);
			}
			if (!(Ans == null))
			{
				q.Answer = Ans;
				if (Ans == "CONFIRMED")
					rep = DialogResult.OK;
				else
					rep = DialogResult.Cancel;
			}
			else
			{
				QueryBox Dlg = new QueryBox(q, UseAutoReply);
				q.Displayed = true;
				rep = Dlg.ShowDialog();
				if (rep == DialogResult.Cancel)
				{
					q.Answer = "CANCELLED";
				}
				else
				{
					q.Answer = "CONFIRMED";
					if (rep == DialogResult.Yes)
						AutoReply.AddAnswer(q);
					rep = DialogResult.OK;
				}
			}
			LogBook.Add(q);
			return rep;
		}
		
		/// <summary>
		/// Set the AutoReply database in Query Mode.
		/// </summary>
		public static void SetAutoReply(AnsweringMachine m)
		{
			LogbookWriter.AutoReply = m;
		}
		
		/// <summary>
		/// Enable query mode (comparison against saved answers).
		/// </summary>
		public virtual void StartAutoReply()
		{
			if (!(LogbookWriter.AutoReply == null))
			{
				UseAutoReply = true;
			}
		}
		
		/// <summary>
		/// Disable query mode (comparison against saved answers).
		/// </summary>
		public virtual void StopAutoReply()
		{
			UseAutoReply = false;
		}
	}
}
