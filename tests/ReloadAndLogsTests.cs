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
			question = q.Controls.Find("textBox", true)[0].Text;
			Find<Button>(q, "btnOK").PerformClick();
		});
		string file = Path.Combine(dir, "Project", "BOOKSDB.XML");
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"Shelf\"", "\"Bookcase\""));
		Pump(() => list(exp).Items.Count == 1 && list(exp).Items[0].Text == "Bookcase");
		Assert.Contains("modified by another program", question);
	}
}
