/*
 * Tests that drive the main window's own handlers and the program's command line against a
 * workspace copy under dir. The constructor writes tool files and item rules before any test
 * starts. A test that needs more calls Tool or Model before Start. Select feeds the window the
 * selection an explorer would report. Wizard arranges the wizard's answer before the click that
 * opens it. Last reads the newest ActionProcess, and WaitFor pumps the message loop until a
 * background action reaches the awaited state. The command-line tests instead start
 * DataFrontEnd.exe under mono and read its exit code and console output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;
using ToolInterfaces;
using Xunit;

// Actions run as the main window runs them on a copy of the example workspace: the selection an
// explorer reports, the action's menu entry or button, GeneralManager.PerformAction and the
// ActionProcess; the wizards are answered by a timer. The copy gets tools of its own on /bin/sh.
[Collection("WinForms")]
public class ActionsTests : MainWindowTest
{
	/// <summary>
	/// Every test sees three tool files (sh, ok, no) with four actions, plus WRITE and WAIT added
	/// to the BOOK items of BOOKS.
	/// </summary>
	public ActionsTests() : base(Path.Combine(Bin, "Example"), "Example.xws")
	{
		// WRITE runs its script, never beside a WAIT; WAIT too, in the background and cancelable; OK and NO only end well or not
		Tool("sh", "/bin/sh",
			"<ACTION NAME='WRITE' DESC='Write' GROUP='Files/Scripts' OPTIONS='BACKGROUND=NO,SHOWDETAILS=NO' INCOMPATIBILITIES='WAIT(*)'>" + Args + "</ACTION>" +
			"<ACTION NAME='WAIT' DESC='Wait' OPTIONS='CANCELABLE=YES,SHOWDETAILS=NO'>" + Args + "</ACTION>");
		// /bin/true exits with 0 and /bin/false with 1, so OK always completes and NO always
		// fails; the trigger test uses this to let a delete go on or to stop it.
		Tool("ok", "/bin/true", "<ACTION NAME='OK' DESC='Ok' OPTIONS='TRIGGER=YES,BACKGROUND=NO,SHOWDETAILS=NO'/>");
		Tool("no", "/bin/false", "<ACTION NAME='NO' DESC='No' OPTIONS='TRIGGER=YES,BACKGROUND=NO,SHOWDETAILS=NO'/>");
		// Only BOOK items get these two actions, which is why selecting 3,BOOKS enables WRITE
		// while 4,AUTHORS does not.
		Model("BOOKS", "BOOK", "<ACTION NAME='WRITE'/><ACTION NAME='WAIT'/>");
	}

	/// <summary>
	/// C defaults to -c, so sh is called with -c and the SCRIPT text as the script to run.
	/// </summary>
	const string Args = "<ARG NAME='C' TYPE='STR' DEFAULT_VALUE='-c'/><ARG NAME='SCRIPT' TYPE='STR'/>";

	void Tool(string name, string program, string actions)
	{
		// The name and program are put inside single-quoted attributes as they are, so they must
		// not contain a quote; NAME is the upper-cased name, LABEL the name as given.
		File.WriteAllText(Path.Combine(dir, "Tools", name + ".xtl"), "<TOOL xmlns='http://schemas.example/tools' NAME='" + name.ToUpper() +
			"' LABEL='" + name + "' CLASS='" + program + "'>" + actions + "</TOOL>");
	}

	// adds rules to an item definition of a model
	void Model(string model, string item, string rules)
	{
		string f = Path.Combine(dir, "Models", model + ".xml");
		XmlDocument x = new XmlDocument();
		x.Load(f);
		// Takes the first element anywhere in the model whose NODENAME equals item; with no such
		// element def is null and the next line throws.
		XmlElement def = (XmlElement)x.SelectSingleNode("//*[@NODENAME='" + item + "']");
		// Appending to InnerXml parses the new markup, so rules must be well-formed XML fragments.
		def.InnerXml += rules;
		x.Save(f);
	}

	void Call(string method, params object[] args)
	{
		// Reflection reaches the private instance method; any exception it throws arrives wrapped
		// in a TargetInvocationException.
		typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, args);
	}

	XmlNode Node(string id) { return Manager.GetNodeById(id); }

	// the selection an explorer reports to the main window
	void Select(params string[] ids)
	{
		// The handler is called directly with a null sender, as if an explorer had raised it with
		// these nodes.
		main.DBExplorer_SelectionChanged(null, new IWorkspaceForm.SelectionEventArgs(new ArrayList(ids.Select(Node).ToArray())));
	}

	// answers the action wizard: its last text field gets the text, then OK
	static void Wizard(string text)
	{
		// The answer is registered first, and the click that opens the wizard comes after it, as
		// every test here does.
		WhenShown(f =>
		{
			// The last text box is the one field the test fills: the SCRIPT of WRITE and WAIT, or
			// the file path of export and import.
			All(f).OfType<TextBox>().Last().Text = text;
			All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick();
		});
	}

	static void WaitFor(Func<bool> cond)
	{
		// At most 300 rounds of 20 ms, about six seconds; DoEvents lets the UI thread handle the
		// status updates of background actions.
		for (int i = 0; i < 300 && !cond(); i++)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(20);
		}
		// A timeout fails here with the condition still false.
		Assert.True(cond());
	}

	/// <summary>
	/// The process added most recently; tests read it right after the click that should add one.
	/// </summary>
	ActionProcess Last { get { return (ActionProcess)ActionProcess.Processes[ActionProcess.Processes.Count - 1]; } }

	[Fact]
	public void AnAction_IsEnabledByTheSelectedItemsModel_AndRunsFromItsMenuEntryWithTheWizardsArguments()
	{
		Start();
		// Strips are keyed by the action's GROUP; without one for Files/Scripts btn stays null and
		// the first assert throws.
		ToolStripItem btn = Get<Hashtable>("ToolStrips")["Files/Scripts"] is ToolStrip ts ? ts.Items["WRITE"] : null;
		ToolStripMenuItem files = (ToolStripMenuItem)Get<ToolStripMenuItem>("actionsToolStripMenuItem").DropDownItems["Files"];
		// The same group path gives the nested menu Actions > Files > Scripts.
		ToolStripItem men = ((ToolStripMenuItem)files.DropDownItems["Scripts"]).DropDownItems["WRITE"];
		Assert.False(btn.Enabled);
		Select("4,AUTHORS");
		Assert.False(men.Enabled);
		Select("3,BOOKS");
		// Only a BOOK selection enables WRITE, on its button and its menu entry alike.
		Assert.True(btn.Enabled);
		Assert.True(men.Enabled);

		string outFile = Path.Combine(dir, "out.txt");
		Wizard("echo ran > " + outFile);
		// WRITE has BACKGROUND=NO, so the process has finished when PerformClick returns and no
		// WaitFor is needed.
		men.PerformClick();
		Assert.Equal(ExecutionStatus.Completed, Last.Status);
		// echo ends its output with a newline, hence ran followed by \n.
		Assert.Equal("ran\n", File.ReadAllText(outFile));
		Assert.Equal("Done", Get<ToolStripStatusLabel>("lblProcessStatus").Text);

		// after a delete the explorer reports no selection: the entry, still enabled, runs nothing
		int count = ActionProcess.Processes.Count;
		// A null item list is how the explorer reports an empty selection.
		main.DBExplorer_SelectionChanged(null, new IWorkspaceForm.SelectionEventArgs(null));
		men.PerformClick();
		Assert.Equal(count, ActionProcess.Processes.Count);
		// a process that reports once the window is gone is no failure
		main.Dispose();
		// Passes only if handling a process event after Dispose throws nothing.
		main.ProcessEventsHandler(Last);
	}

	string Names(string id)
	{
		// NAME attributes of the item's children, comma-joined in document order.
		return string.Join(",", Node(id).ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["NAME"].Value));
	}

	[Fact]
	public void ExportWritesTheSelectedItemsToAFile_AndImportAddsAFilesItemsUnderTheSelection_AsOneUndoableOperation()
	{
		Start();
		string file = Path.Combine(dir, "books.xml");
		Select("3,BOOKS", "4,BOOKS");
		Get<ToolStripMenuItem>("menFile").PerformClick();
		Wizard(file);
		Get<ToolStripMenuItem>("menExport").PerformClick();
		WaitFor(() => Last.Status == ExecutionStatus.Completed);
		XmlDocument x = new XmlDocument();
		x.Load(file);
		Assert.Equal("Notes on the engine,A quiet town", string.Join(",", x.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Attributes["NAME"].Value)));
		// a link goes as a copy of its target that keeps the link's ID
		Assert.Equal("5,BOOKS", x.DocumentElement.FirstChild.FirstChild.Attributes["__LINKID__"].Value);

		Select("2,BOOKS");
		Wizard(file);
		Get<ToolStripMenuItem>("menImport").PerformClick();
		WaitFor(() => Last.Status == ExecutionStatus.Completed);
		// The imported copies are appended after the two children that 2,BOOKS already had.
		Assert.Equal("Notes on the engine,A quiet town,Notes on the engine,A quiet town", Names("2,BOOKS"));
		XmlNode copy = Node("2,BOOKS").ChildNodes[2];
		// The copy gets a new ID, yet its link child still resolves to the same author.
		Assert.NotEqual("3,BOOKS", copy.Attributes["ID"].Value);
		Assert.Equal("3,AUTHORS", Manager.ResolveDataLink(copy.FirstChild).Attributes["ID"].Value);
		// A single Undo removes both imported items.
		Manager.Undo();
		Assert.Equal("Notes on the engine,A quiet town", Names("2,BOOKS"));
	}

	[Fact]
	public void ADropTrigger_ListsItsTargets_AndRunsItsActionOnTheChosenOneWithTheSelectionAsDropItems()
	{
		Model("BOOKS", "BOOK", "<TRIGGER NAME='T' EVENT='DROP' NODENAME='AUTHOR' DATAMODEL='AUTHORS' ACTION='OK' DESC='Give to a book'/>");
		Start();
		// The drop button is named after the trigger's action and sits in that tool's strip.
		ToolStripDropDownButton btn = (ToolStripDropDownButton)((ToolStrip)Get<Hashtable>("ToolStrips")["OK"]).Items["btnDropTriggerOK"];
		Select("3,BOOKS");
		Assert.False(btn.Enabled);
		Select("3,AUTHORS", "4,AUTHORS");
		Assert.True(btn.Enabled);
		btn.ShowDropDown();
		// The drop-down lists the BOOK items the authors can be dropped on, by name.
		Assert.Equal(new[] { "Notes on the engine", "A quiet town" }, btn.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
		btn.DropDownItems[1].PerformClick();
		ActionProcess p = Last;
		Assert.Equal(ExecutionStatus.Completed, p.Status);
		// The chosen target (second entry, 4,BOOKS) becomes the data context, and the first
		// dropped author goes in as DROP_ITEM_1.
		Assert.Equal("4,BOOKS", ((XmlNode)p.DataContext.Items[0]).Attributes["ID"].Value);
		Assert.Equal("Jane Doe", ((ItemTypeHandler.Parameter)p.Parameters["DROP_ITEM_1"]).XmlData.DocumentElement.Attributes["NAME"].Value);
	}

	// the model's Options wizard (GetConfigSet on the main window, as the configuration panel asks it)
	[Fact]
	public void ADropTrigger_IsDescribedInTheOptions_ByTheItemItIsDroppedOn()
	{
		Model("BOOKS", "BOOK", "<TRIGGER NAME='T' EVENT='DROP' NODENAME='AUTHOR' DATAMODEL='AUTHORS' ACTION='OK' DESC='give it'/>");
		Start();
		Assert.Equal("When user drops Author of Authors on Book, give it", ((DataManager)Manager.GetModel("BOOKS")).GetConfigSet(main).Single().Description);
	}

	[Fact]
	public void ANonReentrantAction_WaitsForItsRunningTwin_ShownInTheActionsList_WhereACancelableOneIsStopped()
	{
		Start();
		Select("3,BOOKS");
		ToolStripItem btn = ((ToolStrip)Get<Hashtable>("ToolStrips")["sh"]).Items["WAIT"];
		// The private static counter of running actions; 870 checks that it comes back to this
		// value.
		FieldInfo running = typeof(ActionProcess).GetField("NumberOfActionsInProcess", BindingFlags.NonPublic | BindingFlags.Static);
		int before = (int)running.GetValue(null);
		string pid = Path.Combine(dir, "pid");
		// exec lets sleep keep the shell's pid, so the pid in the file is that of the running
		// program.
		Wizard("echo $$ > " + pid + "; exec sleep 10");
		btn.PerformClick();
		ActionProcess first = Last;
		// The first must be running before the next click, so that the second queues behind it.
		WaitFor(() => first.Status == ExecutionStatus.Running);
		Wizard("exit 0");
		btn.PerformClick();
		ActionProcess second = Last;
		Assert.Same(first, second.PreviousProcess);
		// Ready means it waits for its predecessor rather than running.
		Assert.Equal(ExecutionStatus.Ready, second.Status);
		Wizard("exit 0");
		btn.PerformClick();
		ActionProcess third = Last;
		Assert.Same(second, third.PreviousProcess);
		// an action incompatible with WAIT waits too
		Wizard("exit 0");
		((ToolStrip)Get<Hashtable>("ToolStrips")["Files/Scripts"]).Items["WRITE"].PerformClick();
		ActionProcess write = Last;
		Assert.Same(third, write.PreviousProcess);

		// the Actions list: a waiting process is removed from the queue, a running one shows its details
		Get<ToolStripMenuItem>("menActionsList").PerformClick();
		Form list = main.OwnedForms.Single(f => f.Name == "_PROCESSLIST_");
		Assert.Contains(All(list).OfType<Label>(), l => l.Text.StartsWith("Waiting for action \"Wait\" started at"));
		// The last Remove button belongs to the last queued process, write.
		All(list).OfType<Button>().Last(b => b.Text == "Remove").PerformClick();
		Assert.DoesNotContain(write, ActionProcess.Processes.Cast<ActionProcess>());
		// Removing write also drops it from third's followers.
		Assert.Empty(third.NextProcesses);
		All(list).OfType<Button>().Last(b => b.Text == "Details...").PerformClick();
		Form detail = first.myForm;
		Assert.True(detail.Visible);
		All(detail).OfType<Button>().Single(b => b.Text == "Stop").PerformClick();
		Assert.Equal(ExecutionStatus.Cancelled, first.Status);
		// its program is ended too
		WaitFor(() => !Directory.Exists("/proc/" + File.ReadAllText(pid).Trim()));
		WaitFor(() => second.Status == ExecutionStatus.Completed);
		// the stopped action stays cancelled and is counted out once, when its followers are done too
		WaitFor(() => third.Status == ExecutionStatus.Completed);
		// The counter is checked only after third's worker thread has ended, because the stopped
		// action is counted out when its followers are done.
		WaitFor(() => !((System.Threading.Thread)typeof(ActionProcess).GetField("Worker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(third)).IsAlive);
		Assert.Equal(ExecutionStatus.Cancelled, first.Status);
		Assert.Equal(before, (int)running.GetValue(null));
	}

	// a tool whose work throws (here its program is missing) fails its action, run in the background or not
	[Fact]
	public void AnActionWhoseToolThrows_Fails_AndTheProgramGoesOn()
	{
		// The program path names a file that does not exist in dir; GONE runs in the background
		// and GONE_NOW does not.
		Tool("gone", Path.Combine(dir, "gone"), "<ACTION NAME='GONE' DESC='Gone' OPTIONS='SHOWDETAILS=NO'/><ACTION NAME='GONE_NOW' DESC='Gone now' OPTIONS='BACKGROUND=NO,SHOWDETAILS=NO'/>");
		Model("BOOKS", "BOOK", "<ACTION NAME='GONE'/><ACTION NAME='GONE_NOW'/>");
		Start();
		Select("3,BOOKS");
		ToolStrip ts = (ToolStrip)Get<Hashtable>("ToolStrips")["gone"];
		ts.Items["GONE"].PerformClick();
		ActionProcess p = Last;
		WaitFor(() => p.Status == ExecutionStatus.Failed);
		ts.Items["GONE_NOW"].PerformClick();
		// BACKGROUND=NO makes the failure visible as soon as the click returns.
		Assert.Equal(ExecutionStatus.Failed, Last.Status);
	}

	// the program run as the README says, with its console output
	int Run(out string output, params string[] args)
	{
		// The workspace directory comes first; each argument is quoted, so spaces in it survive.
		var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "DataFrontEnd.exe") + "\" \"" + dir + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		using (Process p = Process.Start(psi))
		{
			// The output is read while the program runs, so a full pipe cannot block it before it
			// exits.
			var read = p.StandardOutput.ReadToEndAsync();
			// After 60 s the program is killed and its exit code is still returned.
			if (!p.WaitForExit(60000))
				p.Kill();
			output = read.Result;
			return p.ExitCode;
		}
	}

	[Fact]
	public void TheCommandLine_RunsAnActionOnTheNamedItemWithTheParameterFile_AndFailsOnAMissingParameter()
	{
		string outFile = Path.Combine(dir, "out.txt"), prm = Path.Combine(dir, "prm.txt"), log;
		// The parameter file holds one NAME=value line per argument.
		File.WriteAllText(prm, "C=-c\nSCRIPT=echo ran > " + outFile + "\n");
		Assert.Equal(0, Run(out log, "-action", "WRITE", "-item", "3,BOOKS", "-params", prm));
		Assert.Equal("ran\n", File.ReadAllText(outFile));
		Assert.Contains("Action execution is terminated. Status is Completed.", log);

		File.WriteAllText(prm, "C=-c\n");
		Assert.Equal(1, Run(out log, "-action", "WRITE", "-item", "3,BOOKS", "-params", prm));
		Assert.Contains("ERROR : Action required parameter SCRIPT but no value defined", log);
		// With no parameter file the first argument, C, is reported, its default notwithstanding.
		Assert.Equal(1, Run(out log, "-action", "WRITE", "-item", "3,BOOKS"));
		Assert.Contains("ERROR : Action required parameter C but no value defined", log);
		Assert.Equal(1, Run(out log, "-action", "WRITE", "-item", "9,BOOKS"));
		Assert.Contains("No item 9,BOOKS", log);
	}

	// an action with no MULTISELECT runs once per item, the second after the first, each showing its details
	[Fact]
	public void TheCommandLine_RunsAnActionOnTwoItemsInTurn()
	{
		Tool("sleep", "/bin/sleep", "<ACTION NAME='NAP' DESC='Nap'><ARG NAME='T' TYPE='STR'/></ACTION>");
		string prm = Path.Combine(dir, "prm.txt"), log;
		File.WriteAllText(prm, "T=1\n");
		Assert.Equal(0, Run(out log, "-action", "NAP", "-item", "3,BOOKS", "-item", "4,BOOKS", "-params", prm));
		// Two completion lines mean NAP ran once for each item.
		Assert.Equal(2, log.Split('\n').Count(l => l.Contains("Status is Completed.")));
	}

	[Fact]
	public void ATriggerSwitchedOnInTheProfile_RunsOnItsEvent_AndTheOutcomeOfABeforeTriggerDecidesIfTheOperationGoesOn()
	{
		Model("BOOKS", "BOOK", "<TRIGGER NAME='NO_DEL' EVENT='BEFDEL' ACTION='NO'/><TRIGGER NAME='OK_DEL' EVENT='BEFDEL' ACTION='OK'/>");
		Start();
		Hashtable on = new Hashtable();
		// The profile's table for BOOKS maps trigger names to YES or NO, switching each trigger on
		// or off.
		Get<UserProfile>("Profile").ToolsConfig["BOOKS"] = on;
		// Clicking the data-source button opens the one MDI child, a DBExplorer.
		Get<ToolStrip>("toolStripDataSources").Items.Cast<ToolStripItem>().Single(i => i.Text == "BOOKSDB").PerformClick();
		DBExplorer ex = (DBExplorer)main.MdiChildren.Single();
		// Calls the explorer's private DeleteSelection with the node list and false.
		Action<string> delete = id => typeof(DBExplorer).GetMethod("DeleteSelection", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ex, new object[] { new ArrayList { Node(id) }, false });
		int count = ActionProcess.Processes.Count;

		on["NO_DEL"] = "YES";
		delete("3,BOOKS");
		Assert.Equal(ExecutionStatus.Failed, Last.Status);
		Assert.NotNull(Node("3,BOOKS"));
		on["NO_DEL"] = "NO";
		on["OK_DEL"] = "YES";
		delete("3,BOOKS");
		Assert.Equal(ExecutionStatus.Completed, Last.Status);
		Assert.Null(Node("3,BOOKS"));
		on["OK_DEL"] = "NO";
		delete("4,BOOKS");
		Assert.Null(Node("4,BOOKS"));
		// The third delete, with both triggers off, starts no process: two in all.
		Assert.Equal(count + 2, ActionProcess.Processes.Count);
	}
}
