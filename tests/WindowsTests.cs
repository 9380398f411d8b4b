using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LogManager;
using Xunit;

// The dialogs and windows the front end opens, driven as their callers open them; modal dialogs
// are answered from a timer on the test's thread.
[Collection("WinForms")]
public class WindowsTests
{
	static T Find<T>(Control c, string name) where T : Control
	{
		return (T)c.Controls.Find(name, true)[0];
	}

	static void Click(Control c, string name)
	{
		Find<Button>(c, name).PerformClick();
	}

	// lets the window's thread run until cond holds
	static void Pump(Func<bool> cond)
	{
		for (int i = 0; i < 500 && !cond(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		Assert.True(cond());
	}

	static void WhenShown(string formType, Action<Form> act)
	{
		var t = new System.Windows.Forms.Timer { Interval = 50 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == formType);
			if (f == null)
				return;
			t.Stop();
			act(f);
		};
		t.Start();
	}

	// the logbook window as Form1.menLogFrm_Click opens it, on the profile's logbooks
	static LogBookBrowser Browser(ArrayList books, string logger)
	{
		var b = new LogBookBrowser(new ArrayList { "Export items" }, new ArrayList { logger }, books);
		b.Show();
		return b;
	}

	[Fact]
	public void LogBookBrowser_ShowsTheMessagesOfALogbook_AndCreatesANewOne()
	{
		string who = "W" + Guid.NewGuid().ToString("N");
		var books = new ArrayList { new LogBook { Name = "errors", Levels = (int)ErrorLevel.Error, Logger = who, ActionName = "" } };
		LogBookBrowser b = Browser(books, who);
		try
		{
			LogBook.Add(new LogMessage(ErrorLevel.Error, "disk full") { LoggedBy = who });
			ListView errors = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
			Pump(() => errors.VirtualListSize == 1);
			Assert.Equal("disk full", errors.Items[0].SubItems[1].Text);
			Assert.Equal("ERR", errors.Items[0].ImageKey);

			WhenShown("LogBookDialog", d =>
			{
				Find<TextBox>(d, "fldName").Text = "warnings";
				Find<CheckBox>(d, "chkError").Checked = false;
				Find<ComboBox>(d, "cmbLogger").SelectedIndex = 0;
				Click(d, "btnCreate");
			});
			Click(b, "btnNew");
			Assert.Equal(2, books.Count);
			Assert.Equal("warnings", ((LogBook)books[1]).Name);
			TabPage page = Find<TabControl>(b, "tabLogbooks").SelectedTab;
			Assert.Equal("warnings", page.Text);
			LogBook.Add(new LogMessage(ErrorLevel.Warning, "low memory") { LoggedBy = who });
			LogBook.Add(new LogMessage(ErrorLevel.Error, "again") { LoggedBy = who });
			ListView warnings = (ListView)page.Controls[0];
			Pump(() => warnings.VirtualListSize == 1 && errors.VirtualListSize == 2);
			Assert.Equal("low memory", warnings.Items[0].SubItems[1].Text);
		}
		finally
		{
			b.Close();
			foreach (LogBook l in books)
				l.Deactivate();
		}
	}

	[Fact]
	public void LogBookBrowser_EditsALogbook_AndRefillsItsList()
	{
		string who = "W" + Guid.NewGuid().ToString("N");
		var books = new ArrayList { new LogBook { Name = "all", Levels = 255, Logger = who, ActionName = "" } };
		LogBookBrowser b = Browser(books, who);
		try
		{
			LogBook.Add(new LogMessage(ErrorLevel.Error, "e1") { LoggedBy = who });
			LogBook.Add(new LogMessage(ErrorLevel.Info, "i1") { LoggedBy = who });
			ListView lst = (ListView)Find<TabControl>(b, "tabLogbooks").TabPages[0].Controls[0];
			Pump(() => lst.VirtualListSize == 2);

			WhenShown("LogBookDialog", d =>
			{
				Find<CheckBox>(d, "chkError").Checked = false;
				Find<CheckBox>(d, "chkFillWithMess").Checked = true;
				Click(d, "btnCreate");
			});
			Click(b, "btnEdit");
			Pump(() => lst.VirtualListSize == 1);
			Assert.Equal("i1", lst.Items[0].SubItems[1].Text);
			Assert.Single(books);
		}
		finally
		{
			b.Close();
			foreach (LogBook l in books)
				l.Deactivate();
		}
	}
}
