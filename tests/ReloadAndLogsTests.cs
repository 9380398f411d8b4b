using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DataFrontEnd;
using DataToolBox;
using LogManager;
using Xunit;

// A data file changed by another program while the workspace is open, and the message logs of
// the user's profile, through the main window on a copy of the example workspace.
[Collection("WinForms")]
public class ReloadAndLogsTests : MainWindowTest
{
	public ReloadAndLogsTests() : base(Path.Combine(Bin, "Example"), "Example.xws")
	{
	}

	// the profile's logbooks capture on threads of their own
	public override void Dispose()
	{
		foreach (LogBook l in Get<UserProfile>("Profile").Logbooks)
			l.Deactivate();
		base.Dispose();
	}

	static void Pump(Func<bool> cond)
	{
		for (int i = 0; i < 500 && !cond(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		Assert.True(cond());
	}

	static T Find<T>(Control c, string name) where T : Control
	{
		return (T)c.Controls.Find(name, true)[0];
	}

	[Fact]
	public void ADataFileChangedByAnotherProgram_IsReadAgainOnOK_AndItsExplorerShowsTheNewData()
	{
		Start();
		Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>()
			.First(b => ((DatabaseHandler)b.Tag).Model.Name == "BOOKS").PerformClick();
		Func<Control, ListView> list = null;
		list = c => c as ListView ?? c.Controls.Cast<Control>().Select(list).FirstOrDefault(l => l != null);
		DBExplorer exp = main.MdiChildren.OfType<DBExplorer>().Single();
		Assert.Equal("Shelf", list(exp).Items[0].Text);

		string question = null;
		WhenShown(q =>
		{
			question = q.Controls.Find("lblMessage", true)[0].Text;
			Find<Button>(q, "btnOK").PerformClick();
		});
		string file = Path.Combine(dir, "Project", "BOOKSDB.XML");
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"Shelf\"", "\"Bookcase\""));
		Pump(() => list(exp).Items.Count == 1 && list(exp).Items[0].Text == "Bookcase");
		Assert.Contains("modified by another program", question);
	}

	[Fact]
	public void ADataFileReplacedThroughARename_OrRewritten_AsksOnceForEach_AndIsReadAgainOnOK()
	{
		Start();
		Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>()
			.First(b => ((DatabaseHandler)b.Tag).Model.Name == "BOOKS").PerformClick();
		ListView list = MainWindowTest.All(main.MdiChildren.OfType<DBExplorer>().Single()).OfType<ListView>().First();
		int questions = 0;
		var t = new System.Windows.Forms.Timer { Interval = 50 };
		t.Tick += (s, e) =>
		{
			Form q = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Visible && w.Modal);
			if (q == null)
				return;
			questions++;
			Find<Button>(q, "btnOK").PerformClick();
		};
		t.Start();
		// as editors save: the new file written beside, then moved over the old one
		string file = Path.Combine(dir, "Project", "BOOKSDB.XML");
		File.WriteAllText(file + ".tmp", File.ReadAllText(file).Replace("\"Shelf\"", "\"Bookcase\""));
		File.Replace(file + ".tmp", file, null);
		Pump(() => list.Items[0].Text == "Bookcase");
		// a plain rewrite: the file emptied as it is opened, then written
		string text = File.ReadAllText(file).Replace("\"Bookcase\"", "\"Rack\"");
		using (var w = new StreamWriter(file))
		{
			Thread.Sleep(500);
			w.Write(text);
		}
		Pump(() => list.Items[0].Text == "Rack");
		// the events of its write, if any, ask again
		for (int i = 0; i < 100; i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		t.Stop();
		Assert.Equal(2, questions);
	}

	// the message logs window from the Windows menu
	LogBookBrowser Logs()
	{
		Get<ToolStripMenuItem>("windowsToolStripMenuItem").DropDownItems["menLogFrm"].PerformClick();
		return main.OwnedForms.OfType<LogBookBrowser>().Single();
	}

	static string Read(string file)
	{
		using (var r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return r.ReadToEnd();
	}

	[Fact]
	public void AMessageLogCreatedThroughItsDialog_ShowsAndWritesItsMessages_AndIsKeptForTheNextRun()
	{
		Start();
		LogBookBrowser b = Logs();
		string file = Path.Combine(dir, "warnings.xml");
		// Cancel creates nothing
		WhenShown(d =>
		{
			Find<TextBox>(d, "fldName").Text = "cancelled";
			Find<Button>(d, "btnCancel").PerformClick();
		});
		Find<Button>(b, "btnNew").PerformClick();
		Assert.Empty(Get<UserProfile>("Profile").Logbooks);
		WhenShown(d =>
		{
			Find<TextBox>(d, "fldName").Text = "warnings";
			Find<CheckBox>(d, "chkInfo").Checked = false;
			Find<CheckBox>(d, "chkDirectToDisk").Checked = true;
			Find<TextBox>(d, "fldFile").Text = file;
			Find<Button>(d, "btnCreate").PerformClick();
		});
		Find<Button>(b, "btnNew").PerformClick();
		main.Log.WriteWarning("disk nearly full");
		ListView list = (ListView)Find<TabControl>(b, "tabLogbooks").SelectedTab.Controls[0];
		Pump(() => list.VirtualListSize == 1);
		Assert.Equal("disk nearly full", list.Items[0].SubItems[1].Text);
		Assert.Contains("disk nearly full", Read(file));

		// the next run: the logbook is in the profile, and writes on after what its file holds
		b.Close();
		// the run's end closes its file
		main.Close();
		Start();
		b = Logs();
		Assert.Equal("warnings", Find<TabControl>(b, "tabLogbooks").SelectedTab.Text);
		main.Log.WriteWarning("disk full");
		list = (ListView)Find<TabControl>(b, "tabLogbooks").SelectedTab.Controls[0];
		Pump(() => list.VirtualListSize == 1);
		Assert.Matches("disk nearly full(.|\\n)*disk full", Read(file));
		main.Close();
		var xml = new System.Xml.XmlDocument();
		xml.Load(file);
		Assert.Equal(2, xml.SelectNodes("/LOGBOOK/MESSAGE").Count);
		// a run that never showed the logbook ends too
		Start();
		main.Close();
	}
}
