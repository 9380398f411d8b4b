/*
 * Exercises logbooks end to end: messages given to the static LogBook.Add reach each activated
 * logbook whose levels, logger and action select them, and from there its attached file, list view
 * or export. LogbookWriter sits on top of the same path, logging its messages and also showing
 * boxes or query dialogs that TestHelp.WhenShown answers. Capture runs on a thread of each
 * logbook's own, so every check on sizes or file contents polls through WaitFor. Each test
 * instance gets its own logger name and temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LogManager;
using Parameters;
using Xunit;

// Logbooks fed by LogBook.Add (their files and exports) and the LogbookWriter with its dialogs.
[Collection("WinForms")]
public class LogManagerTests : IDisposable
{
	/// <summary>
	/// Every logbook from Book selects only messages whose LoggedBy equals this name, so messages
	/// added by other tests in the same process don't land in it.
	/// </summary>
	readonly string who = "T" + Guid.NewGuid().ToString("N");
	/// <summary>
	/// Created by the constructor and deleted with everything in it by Dispose.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "lgb" + Guid.NewGuid().ToString("N"));

	public LogManagerTests()
	{
		Directory.CreateDirectory(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Levels is the flags value as an int, so (ErrorLevel)255 selects every level. A null action
	/// selects messages of any action, while "A1" selects only that action's messages.
	/// </summary>
	LogBook Book(ErrorLevel levels, string action = null)
	{
		var b = new LogBook { Name = "test", Levels = (int)levels, Logger = who, ActionName = action };
		return b;
	}

	/// <summary>
	/// Polls up to 500 times at 10 ms, about five seconds, then asserts once more so that a timeout
	/// fails the test.
	/// </summary>
	static void WaitFor(Func<bool> cond)
	{
		for (int i = 0; i < 500 && !cond(); i++)
			Thread.Sleep(10);
		Assert.True(cond());
	}

	// the file as it is now, while the logbook still writes to it
	static string Read(string path)
	{
		// The logbook still holds the file open for writing, so the read must share write access.
		using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			return new StreamReader(s).ReadToEnd();
	}

	/// <summary>
	/// Searches child controls recursively; with no control of that name the [0] throws.
	/// </summary>
	static void Click(Form f, string name)
	{
		((Button)f.Controls.Find(name, true)[0]).PerformClick();
	}

	LogMessage Message(ErrorLevel l, string text, string action = null)
	{
		return new LogMessage(l, text) { LoggedBy = who, ActionName = action };
	}

	[Fact]
	public void Add_ReachesEachActiveLogbookWhoseLevelsLoggerAndActionSelectIt()
	{
		// Worked through: errors takes e1 only, because i1 is Info (size 1); all takes e1 and i1
		// (2); act takes only i1, the one message of action A1 (1); idle was never activated (0).
		// The "someone else" message reaches none of them.
		using (LogBook errors = Book(ErrorLevel.Error), all = Book((ErrorLevel)255), act = Book((ErrorLevel)255, "A1"), idle = Book((ErrorLevel)255))
		{
			errors.Activate();
			all.Activate();
			act.Activate();
			LogBook.Add(Message(ErrorLevel.Error, "e1"));
			LogBook.Add(Message(ErrorLevel.Info, "i1", "A1"));
			LogBook.Add(new LogMessage(ErrorLevel.Error, "other logger") { LoggedBy = "someone else" });
			WaitFor(() => all.GetSize() == 2 && errors.GetSize() == 1 && act.GetSize() == 1);
			Assert.Equal("e1", errors.GetMessage(0).Text);
			Assert.Equal("i1", act.GetMessage(0).Text);
			Assert.Equal(0, idle.GetSize());
		}
	}

	[Fact]
	public void Activate_AfterDeactivate_CapturesAgain()
	{
		using (LogBook b = Book(ErrorLevel.Info))
		{
			b.Activate();
			b.Deactivate();
			// its capture thread, woken, has ended
			((Thread)typeof(LogBook).GetField("captureThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b)).Join();
			b.Activate();
			LogBook.Add(Message(ErrorLevel.Info, "again"));
			WaitFor(() => b.GetSize() == 1);
			Assert.Equal("again", b.GetMessage(0).Text);
		}
	}

	[Fact]
	public void AttachToFile_Text_AppendsALineAMessage()
	{
		string file = Path.Combine(dir, "a.log");
		File.WriteAllText(file, "earlier line\n");
		using (LogBook b = Book(ErrorLevel.Warning | ErrorLevel.Error))
		{
			// With a .log file, each message is appended as a tab-separated line after what is
			// already there: level abbreviation, text, action, logger.
			b.AttachToFile(file);
			b.Activate();
			LogBook.Add(Message(ErrorLevel.Warning, "w1"));
			LogBook.Add(Message(ErrorLevel.Error, "e1", "A1"));
			WaitFor(() => Read(file).Contains("e1"));
		}
		string[] lines = File.ReadAllLines(file);
		// The earlier line plus one line per message.
		Assert.Equal(3, lines.Length);
		Assert.Equal("earlier line", lines[0]);
		Assert.Contains("\tWAR\tw1\t", lines[1]);
		Assert.Contains("\tERR\te1\tA1\t" + who, lines[2]);
	}

	[Fact]
	public void AttachToFile_Xml_WritesALogbookDocument_AndResetStartsItAgain()
	{
		string file = Path.Combine(dir, "a.xlg");
		using (LogBook b = Book(ErrorLevel.Info))
		{
			b.AttachToFile(file);
			b.Activate();
			LogBook.Add(Message(ErrorLevel.Info, "before reset"));
			WaitFor(() => Read(file).Contains("before reset"));
			// Reset empties the logbook and starts the XML file over, so the loaded document holds
			// one MESSAGE. Its text "after <reset>" must come back escaped for the document to
			// load.
			b.Reset();
			Assert.Equal(0, b.GetSize());
			LogBook.Add(Message(ErrorLevel.Info, "after <reset>"));
			WaitFor(() => Read(file).Contains("after"));
		}
		var doc = new XmlDocument();
		doc.Load(file);
		Assert.Equal("test", doc.SelectSingleNode("/LOGBOOK/@NAME").Value);
		XmlNodeList m = doc.SelectNodes("/LOGBOOK/MESSAGE");
		Assert.Equal(1, m.Count);
		Assert.Equal("after <reset>", m[0].InnerText);
		Assert.Equal("Info", m[0].Attributes["LEVEL"].Value);
		Assert.Equal(who, m[0].Attributes["LOGGEDBY"].Value);
		// closed at once after its start, before its capture thread ran: the close waited forever
		var t = new Thread(() => { for (int i = 0; i < 300; i++) { LogBook c = Book(ErrorLevel.Info); c.AttachToFile(Path.Combine(dir, i + ".xlg")); c.Activate(); c.Dispose(); } }) { IsBackground = true };
		t.Start();
		Assert.True(t.Join(30000), "a logbook closed at its start did not return");
	}

	[Fact]
	public void AttachToFile_Xml_FilledWithEarlierMessages_StaysWellFormed_WhenAttachedAgain()
	{
		// Though named .txt, this file is read back below as an XML document.
		string file = Path.Combine(dir, "log1.txt");
		LogBook.Add(Message(ErrorLevel.Info, "earlier"));
		using (LogBook b = Book(ErrorLevel.Info))
		{
			// as the new logbook dialog with "Initialize with previous messages", then its edit
			b.Activate();
			b.AttachToFile(file);
			b.Reset();
			// Fills the logbook with messages added before it existed, so "earlier" ends up in the
			// file.
			b.GetAllMessages(0);
			b.DetachFromFile();
			b.AttachToFile(file);
			LogBook.Add(Message(ErrorLevel.Info, "edited"));
			WaitFor(() => Read(file).Contains("edited"));
		}
		// the next run: the profile's logbook attaches its file again
		using (LogBook b = Book(ErrorLevel.Info))
		{
			// Setting LogFile and DirectToDisk before Activate attaches the file on activation.
			// The final load checks that all three messages sit in order in one well-formed
			// LOGBOOK.
			b.LogFile = file;
			b.DirectToDisk = true;
			b.Activate();
			LogBook.Add(Message(ErrorLevel.Info, "next run"));
			WaitFor(() => Read(file).Contains("next run"));
		}
		var doc = new XmlDocument();
		doc.Load(file);
		Assert.Equal(new[] { "earlier", "edited", "next run" }, doc.SelectNodes("/LOGBOOK/MESSAGE").Cast<XmlNode>().Select(m => m.InnerText));
	}

	[Fact]
	public void Dispose_OnTheThreadOfItsList_WritesTheFileToItsEnd()
	{
		string file = Path.Combine(dir, "shown.xlg");
		Exception failure = null;
		// a window's thread of its own: the logbook's close there waited for the capture thread, which waited for the window
		var ui = new Thread(() =>
		{
			try
			{
				using (var f = new Form())
				{
					var lst = new ListView();
					f.Controls.Add(lst);
					f.Show();
					LogBook b = Book(ErrorLevel.Info);
					b.AttachToFile(file);
					b.Activate();
					// The list view's VirtualListSize of 1, after DoEvents runs this thread's
					// message loop, shows the list was updated through the window's own thread.
					b.AttachToListView(lst);
					LogBook.Add(Message(ErrorLevel.Info, "shown"));
					WaitFor(() => b.GetSize() == 1);
					b.Dispose();
					// closed already: nothing left to wait for
					b.Dispose();
					Application.DoEvents();
					Assert.Equal(1, lst.VirtualListSize);
				}
			}
			catch (Exception e)
			{
				// An assertion failing on this thread would not fail the test, so the exception is
				// kept and checked with Assert.Null after the Join.
				failure = e;
			}
		}) { IsBackground = true };
		ui.Start();
		Assert.True(ui.Join(30000), "Dispose did not return");
		Assert.Null(failure);
		var doc = new XmlDocument();
		doc.Load(file);
		Assert.Equal("shown", doc.SelectSingleNode("/LOGBOOK/MESSAGE").InnerText);
	}

	[Fact]
	public void SaveToDisk_ExportsThisLogbooksMessages_AsXmlOrText()
	{
		using (LogBook b = Book(ErrorLevel.Warning))
		{
			b.Activate();
			LogBook.Add(Message(ErrorLevel.Error, "not this level"));
			LogBook.Add(Message(ErrorLevel.Warning, "w1"));
			WaitFor(() => b.GetSize() == 1);
			// The extension picks the form: .xlg writes XML and .LOG writes text lines. Both hold
			// only w1, since the Error message is outside this Warning-only logbook.
			b.SaveToDisk(Path.Combine(dir, "x.xlg"));
			b.SaveToDisk(Path.Combine(dir, "x.LOG"));
		}
		var doc = new XmlDocument();
		doc.Load(Path.Combine(dir, "x.xlg"));
		Assert.Equal("w1", doc.SelectSingleNode("/LOGBOOK/MESSAGE").InnerText);
		Assert.Equal(1, doc.SelectNodes("//MESSAGE").Count);
		string[] lines = File.ReadAllLines(Path.Combine(dir, "x.LOG"));
		Assert.Single(lines);
		Assert.Contains("\tw1\t", lines[0]);
	}

	[Fact]
	public void Writer_WriteLogs_ShowAlsoShowsABoxUnlessQuiet()
	{
		// Console output is captured only around ShowInfo, so just that message's line is checked
		// at the end.
		var w = new LogbookWriter { Author = who, ActionName = "A1", OutputToConsole = true };
		TextWriter console = Console.Out;
		var output = new StringWriter();
		using (LogBook b = Book((ErrorLevel)255))
		{
			b.Activate();
			w.WriteWarning("written", null, "some help");
			// In quiet mode ShowError still logs but shows no box, hence Displayed false for
			// "quiet" and true for "shown".
			w.SetQuietMode(true);
			w.ShowError("quiet");
			w.SetQuietMode(false);
			TestHelp.WhenShown("MessageBoxForm", f => f.Close());
			Console.SetOut(output);
			try
			{
				w.ShowInfo("shown");
			}
			finally
			{
				Console.SetOut(console);
			}
			WaitFor(() => b.GetSize() == 3);
			Assert.Equal(new[] { "written", "quiet", "shown" }, Enumerable.Range(0, 3).Select(i => b.GetMessage(i).Text));
			Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => b.GetMessage(i).Displayed));
			Assert.Equal("some help", b.GetMessage(0).Help);
			Assert.Equal("A1", b.GetMessage(2).ActionName);
		}
		// one console line a message
		Assert.Single(output.ToString().Split('\n'), l => l.Contains("shown"));
	}

	[Fact]
	public void Writer_QueryAndConfirmAsk_AndAutoReplyGivesTheSavedAnswer()
	{
		var w = new LogbookWriter { Author = who };
		// With "chkSaveReply" checked, the answering machine keeps "typed" for the question "Which
		// one?". The same question is then answered without a dialog.
		LogbookWriter.SetAutoReply(new AnsweringMachine());
		w.StartAutoReply();
		try
		{
			var p = new BaseParameter();
			TestHelp.WhenShown("QueryBox", f =>
			{
				p.Value = "typed";
				((CheckBox)f.Controls.Find("chkSaveReply", true)[0]).Checked = true;
				Click(f, "btnOK");
			});
			Assert.Equal(DialogResult.OK, w.Query("Which one?", p));

			var p2 = new BaseParameter();
			TestHelp.WhenShown("QueryBox", f => Click(f, "btnCancel"));  // fails the test if it is shown again
			Assert.Equal(DialogResult.OK, w.Query("Which one?", p2));
			Assert.Equal("typed", p2.Value);
			// "Another?" has no saved reply, so its dialog appears and takes the Cancel handler
			// set up above.
			Assert.Equal(DialogResult.Cancel, w.Query("Another?", new BaseParameter()));

			TestHelp.WhenShown("QueryBox", f => Click(f, "btnCancel"));
			Assert.Equal(DialogResult.Cancel, w.Confirm("Sure?", "help"));
			TestHelp.WhenShown("QueryBox", f => Click(f, "btnOK"));
			Assert.Equal(DialogResult.OK, w.Confirm("Sure?"));

			// Once auto-reply stops, the saved answer is no longer used and "Which one?" shows its
			// dialog again.
			w.StopAutoReply();
			TestHelp.WhenShown("QueryBox", f => Click(f, "btnCancel"));
			Assert.Equal(DialogResult.Cancel, w.Query("Which one?", new BaseParameter()));
		}
		finally
		{
			// Stopping again in finally keeps saved replies from answering dialogs in later tests
			// when an assertion fails early.
			w.StopAutoReply();
		}
	}
}
