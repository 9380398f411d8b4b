/*
 * The program's entry point. Main opens the workspace named on the command line (a workspace
 * folder or an .xws file), else the last one used, in the main window. The recent workspace files
 * and the last path chosen in the open dialog are kept between runs in a file of the profiles
 * folder: the last path on the first line, then the recent files, newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DataToolBox;

namespace DataFrontEnd
{
	public static class Startup
	{
		private const int MaxRecentWorkspaces = 10;
		private static string myLastWorkspaceDefPath;
		private static List<string> myRecentWorkspaces;

		private static string ListFile {
			get { return Path.Combine(UserProfile.ProfilesPath, "Workspaces.txt"); }
		}

		public static string LastWorkspaceDefPath {
			get { Load(); return myLastWorkspaceDefPath; }
			set { Load(); myLastWorkspaceDefPath = value; Save(); }
		}

		public static List<string> RecentWorkspaces {
			get { Load(); return myRecentWorkspaces; }
		}

		/// <summary>
		/// Puts a workspace file at the top of the recent list.
		/// </summary>
		public static void AddRecentWorkspace(string WorkspaceFile)
		{
			Load();
			myRecentWorkspaces.Remove(WorkspaceFile);
			myRecentWorkspaces.Insert(0, WorkspaceFile);
			if (myRecentWorkspaces.Count > MaxRecentWorkspaces)
				myRecentWorkspaces.RemoveRange(MaxRecentWorkspaces, myRecentWorkspaces.Count - MaxRecentWorkspaces);
			Save();
		}

		private static void Load()
		{
			if (myRecentWorkspaces != null)
				return;
			myRecentWorkspaces = new List<string>();
			if (File.Exists(ListFile)) {
				string[] lines = File.ReadAllLines(ListFile);
				if (lines.Length > 0 && lines[0].Length > 0)
					myLastWorkspaceDefPath = lines[0];
				for (int i = 1; i < lines.Length; i++)
					if (lines[i].Length > 0)
						myRecentWorkspaces.Add(lines[i]);
			}
		}

		private static void Save()
		{
			List<string> lines = new List<string>();
			lines.Add(myLastWorkspaceDefPath ?? "");
			lines.AddRange(myRecentWorkspaces);
			File.WriteAllLines(ListFile, lines.ToArray());
		}

		/// <summary>
		/// Builds the main window on the workspace named by args[0], else on the last one used.
		/// </summary>
		public static Form1 CreateMainForm(string[] args)
		{
			WorkspaceDef WrkSpc = null;
			string WorkspacePath = null;
			if (args.Length > 0)
				WorkspacePath = Path.GetFullPath(args[0]);
			else if (RecentWorkspaces.Count > 0)
				WorkspacePath = RecentWorkspaces[0];

			if (WorkspacePath != null) {
				if (Directory.Exists(WorkspacePath)) {
					WrkSpc = new WorkspaceDef(WorkspacePath);
				} else {
					WrkSpc = new WorkspaceDef(null);
					WrkSpc.ReadWorkspaceFile(WorkspacePath);
				}
			}
			return new Form1(WrkSpc);
		}

		[STAThread]
		public static void Main(string[] args)
		{
			// WORKSPACE -action NAME ...: the action runs with no window (CmdLineAction)
			if (Array.IndexOf(args, "-action") > 0)
				Environment.Exit(new CmdLineAction().Run(args));
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(CreateMainForm(args));
			// The system logbook's capture thread ends with it, and its file is closed
			WorkspaceDef.SystemLogbook.Dispose();
		}
	}
}
