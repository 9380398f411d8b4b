using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DataFrontEnd;
using DataToolBox;

// The main window as Startup builds it, on a copy of a test workspace whose ID is its own (so is
// its profile). The modal dialogs it opens are answered from a timer on the test's thread.
public abstract class MainWindowTest : IDisposable
{
	protected static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "mw" + Guid.NewGuid().ToString("N"));
	protected Form1 main;

	// the profiles and recent workspaces of the tests are kept apart from the user's (Mono's ApplicationData)
	static MainWindowTest()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "mainwindow-tests"));
	}

	protected MainWindowTest(string workspace, string xws)
	{
		Copy(workspace, dir);
		XmlDocument x = new XmlDocument();
		x.Load(Path.Combine(dir, xws));
		x.DocumentElement.SetAttribute("ID", Path.GetFileName(dir));
		x.Save(Path.Combine(dir, xws));
		// the schemas ship beside the program's exe; here the exe is the SDK's test host
		foreach (string xsd in Directory.GetFiles(Bin, "*.xsd"))
			if (!File.Exists(Path.Combine(Application.StartupPath, Path.GetFileName(xsd))))
				File.Copy(xsd, Path.Combine(Application.StartupPath, Path.GetFileName(xsd)));
	}

	public virtual void Dispose()
	{
		if (main != null && !main.IsDisposed)
		{
			foreach (DataSource ds in Manager.DataManagers.Cast<DataManager>().SelectMany(m => m.Databases.Cast<DataSource>()))
				ds.DataChanged = false;
			main.Close();
		}
		// the window's handlers of the processes' static events go with it
		if (main != null)
		{
			ActionProcess.OnProcessStatusChanged -= main.ProcessEventsHandler;
			ActionProcess.OnProcessProgressChanged -= main.ProcessEventsHandler;
		}
		Directory.Delete(dir, true);
		File.Delete(Path.Combine(UserProfile.ProfilesPath, Path.GetFileName(dir) + ".profile"));
	}

	protected static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from))
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	protected void Start()
	{
		main = Startup.CreateMainForm(new[] { dir });
		main.Show();
		Application.DoEvents();
	}

	protected T Get<T>(string name)
	{
		return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
	}

	protected GeneralManager Manager { get { return Get<GeneralManager>("Manager"); } }

	internal static System.Collections.Generic.IEnumerable<Control> All(Control c)
	{
		foreach (Control x in c.Controls)
		{
			yield return x;
			foreach (Control y in All(x))
				yield return y;
		}
	}

	// a modal dialog runs its own message loop: a timer on this thread acts on the next one shown
	protected static void WhenShown(Action<Form> act)
	{
		var t = new Timer { Interval = 50 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Visible && w.Modal);
			if (f == null)
				return;
			t.Stop();
			act(f);
		};
		t.Start();
	}
}
