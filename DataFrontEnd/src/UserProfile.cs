/*
 * Settings of one user for one workspace: tool, renderer and attribute settings, logbook display
 * flags and the saved form layouts. A profile is kept between runs as a file of the user's
 * application data folder (ProfilesPath) named after the workspace ID.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DataToolBox;

namespace DataFrontEnd
{
	[Serializable]
	public class UserProfile
	{
		public Hashtable ToolsConfig;
		public Hashtable RendererSettings;
		public Hashtable AttributesSettings;
		public ArrayList Logbooks;
		/// <summary>
		/// FormLayout per form id, written by SaveFormLayout and read by RestoreFormLayout.
		/// </summary>
		public Hashtable FormLayouts;

		[Serializable]
		public class FormLayout
		{
			public Rectangle Bounds;
			public FormWindowState State;
			public object Prefs;
		}

		public UserProfile()
		{
			ToolsConfig=new Hashtable();
			RendererSettings=new Hashtable();
			AttributesSettings=new Hashtable();
			Logbooks=new ArrayList();
			FormLayouts=new Hashtable();
		}

		public static string ProfilesPath {
			get {
				string p=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"DataFrontEnd");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		private static string ProfileFile(WorkspaceDef wrk){
			return Path.Combine(ProfilesPath,wrk.ID+".profile");
		}

		/// <summary>
		/// The profile saved for the workspace, or null when none was saved or it can't be read.
		/// </summary>
		public static UserProfile GetProfile(WorkspaceDef wrk){
			if(!File.Exists(ProfileFile(wrk)))
				return null;
			try{
				using(FileStream f=File.OpenRead(ProfileFile(wrk)))
					return (UserProfile)new BinaryFormatter().Deserialize(f);}
			catch(Exception){
				return null;}
		}

		public void Save(WorkspaceDef wrk){
			using(FileStream f=File.Create(ProfileFile(wrk)))
				new BinaryFormatter().Serialize(f,this);
		}
	}
}
