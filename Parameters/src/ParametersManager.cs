using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace Parameters {
	/// <summary>
	/// Manager class for Wodel parameters including factory ParameterManager.BuildParameter building all kinds of 
	/// parameters including BaseParameter, NumericInput, DateInput etc. An object which parameters support the IParameter interface
	/// can be returned. This parameter will have as member a filter object which imelements the IFilter interface.
	/// </summary>
	public class ParametersManager {

		public static int NumberOfExternalTypes = 0;
		static Hashtable ExternalTypes;

		/// <summary>
		/// Builds a new parameter with typename TypeName.
		/// </summary>
		/// <param name="TypeName">The type name of the parameter</param>
		/// <returns>A parameter object implementing the IParameter interface</returns>
		private static IParameter BuildExternalParameter(string TypeName) {
			Assembly ass = null;
			Type[] types = null;
			IParameter param = null;

			if (ExternalTypes != null && ExternalTypes[TypeName] != null) {
				ass = (Assembly)ExternalTypes[TypeName];
				types = ass.GetTypes();
				foreach (Type ty in types) {
					if (ty.Name == "Parameter") {
						param = (IParameter)ass.CreateInstance(ty.FullName);
						break;
					}
				}
			}
			return param;
		}
		/// <summary>
		/// Builds a new parameter filter with typename TypeName.
		/// </summary>
		/// <param name="TypeName">The type name of the parameter</param>
		/// <returns>A parameter filter object implementing the IFilter interface</returns>
		private static IFilter GetExternalFilter(string TypeName) {
			Assembly ass = null;
			Type[] types = null;
			IFilter param = null;

			if (ExternalTypes != null && ExternalTypes[TypeName] != null) {
				ass = (Assembly)ExternalTypes[TypeName];
				types = ass.GetTypes();
				foreach (Type ty in types) {
					if (ty.Name == "Filter") {
						param = (IFilter)ass.CreateInstance(ty.FullName);
						break;
					}
				}
			}
			return param;
		}
		/// <summary>
		/// Builds a new parameter sorter with typename TypeName.
		/// </summary>
		/// <param name="TypeName">The type name of the parameter</param>
		/// <returns>A parameter sorter object implementing the IComparer interface</returns>
		private static IComparer GetExternalSorter(string TypeName) {
			Assembly  ass = null;
			Type[] types = null;
			IComparer param = null;

			if (ExternalTypes != null && ExternalTypes[TypeName] != null) {
				ass = (Assembly)ExternalTypes[TypeName];
				types = ass.GetTypes();
				foreach (Type ty in types) {
					if (ty.Name == "Sorter") {
						param = (IComparer)ass.CreateInstance(ty.FullName);
						break;
					}
				}
			}
			return param;
		}
		public ParametersManager() {
		}

		/// <summary>
		/// Factory method which returns a parameter object implementing the Parameter class according to the XmlDefintion.
		/// </summary>
		/// <param name="Attr">An XML node which must follow the defintions for parameters. 
		/// Any problem in the definition will result in a undefined return type</param>
		/// <returns>A parameter, any of the classes implementing the IParameter</returns>
		public static IParameter BuildParameter(XmlNode Attr) {
			IParameter Param = null;
			string t = null;

			if (Attr.Attributes == null)
				return null;
			if (Attr.Attributes.Count == 0)
				return null;
			if (Attr.Attributes["TYPE"] == null)
				return null;

			t = Attr.Attributes["TYPE"].Value.ToUpper();
			switch (t) {
				case "STR" :
					Param = new BaseParameter();
					break;

				case "TXT" :
					Param = new BaseParameter();
					break;

				case "NUM" :
					Param = new NumericInput();
					break;

				case "DATETIME" :
					Param = new DateInput();
					break;

				case "BOOL" :
					Param = new BooleanInput();
					break;

				case "FILE" :
					Param = new FileInput();
					break;

				case "DIR" :
					Param = new DirectoryInput();
					break;

				case "COLOR" :
					Param = new ColorInput();
					break;

				case "IPADDR" :
					Param = new IPAddrInput();
					break;
				
				case "REG" :
					break;
				
				case "BMP" :
					Param = new BitmapInput();
					break;
				
				case "ENUM" :
					Param = new EnumInput();
					break;

				case "GRP" :
					Param = new GroupOfFields();
					break;
			}

			// Check external parameter types
			if (Param == null) {
				Param = BuildExternalParameter(t);
			}
			if (Param == null) {
				Param = new BaseParameter();
				Param.XmlDefinition = Attr;
			}
			else
				Param.XmlDefinition = Attr;
			return Param;
		}

		/// <summary>
		/// Factory method for building a parameter filter.
		/// </summary>
		/// <param name="TypeName">The name (type) of the the parameter filter to return</param>
		/// <returns>An IFilter interface object for the filter. 
		/// However, this parameter filter belongs to an object of a IParameter which also can be obtained (see above).</returns>
		public static IFilter GetFilter(string TypeName) {
			string filtertype = null;
			IFilter flt = null;

			filtertype = TypeName.ToUpper();
			switch (filtertype) {
				case "TXT" :
					flt = new BaseFilter(DataToolTypes.CMN_String);
					break;
				case "STR" :
					flt = new BaseFilter(DataToolTypes.CMN_String);
					break;
				case "NUM" :
					flt = new NumericFilter(DataToolTypes.CMN_Numeric);
					break;
				case "DATETIME" :
					flt = new DateFilter(DataToolTypes.CMN_DateTime);
					break;
				case "BOOL" :
					flt = new BooleanFilter(DataToolTypes.CMN_Boolean);
					break;
				case "FILE" :
					flt = new BaseFilter(DataToolTypes.CMN_File);
					break;
				case "DIR" :
					flt = new BaseFilter(DataToolTypes.CMN_Directory);
					break;
				case "COLOR" :
					break;
				case "IPADDR" :
					break;
				case "REG" :
					break;
				case "BMP" :
					flt = new BaseFilter(DataToolTypes.CMN_Bitmap);
					break;
				case "ENUM" :
					flt = new EnumFilter(DataToolTypes.CMN_Enumerate);
					break;
				case "GRP" :
					break;
				case "ITEM" :
					break;
				case "FOLDER" :
					break;
			}

			if (flt == null) {
				flt = GetExternalFilter(filtertype);
			}
			return flt;
		}

		/// <summary>
		/// Factory method for building a parameter sorter.
		/// </summary>
		/// <param name="TypeName">The name (type) of the the parameter sorter to return</param>
		/// <returns>An IComparer interface object for the sorter.</returns>
		public static IComparer GetSorter(string TypeName) {
			string sortertype = null;
			IComparer srt = null;

			sortertype = TypeName.ToUpper();
			switch (sortertype) {
				case "TXT" :
					srt = new Comparer(Application.CurrentCulture);
					break;
				case "STR" :
					srt = new Comparer(Application.CurrentCulture);
					break;
				case "NUM" :
					srt = new NumericSorter();
					break;
				case "DATETIME" :
					srt = new DateSorter();
					break;
				case "BOOL" :
					srt = new Comparer(Application.CurrentCulture);
					break;
				case "FILE" :
					srt = new Comparer(Application.CurrentCulture);
					break;
				case "DIR" :
					srt = new Comparer(Application.CurrentCulture);
					break;
				case "COLOR" :
					break;
				case "IPADDR" :
					break;
				case "REG" :
					break;
				case "ENUM" :
					break;
				case "BMP" :
					srt = new Comparer(Application.CurrentCulture);
					break;
			}

			if (srt == null) {
				srt = GetExternalSorter(sortertype);
			}
			return srt;
		}

		/// <summary>
		/// This method returns an array of parameters, of all parameters belonging to the Item in the XmlSource
		/// passed as argument.
		/// </summary>
		/// <param name="Item">The item to search</param>
		/// <returns>Array of IParameter</returns>
		public static IParameter[] BuildAllParameters(XmlNode Item) {
			IParameter[] par = null;
			int i;
			IEnumerator enu = null;
			XmlNode node = null;
			par = null;
			i = 0;
			if (Item.ChildNodes.Count > 0) {
				par     = new IParameter[Item.ChildNodes.Count];
				enu     = Item.ChildNodes.GetEnumerator();
				while (enu.MoveNext()) {
					node = (XmlNode)enu.Current;
					if (node.Name == "ATTRIBUTE") {
						par[i]= BuildParameter(node);
						i++;
					}
				}

				if (i == 0) {
					par = null;
				}
				else {
					Array.Resize(ref par, i);
				}
			}
			return par;
		}

		public static void SetParameterOptions(IParameter Param, string options) {
			string[]    sarr;
			Hashtable   opts;
			string[]    transl;
			sarr        = options.Split(',');

			// Release old options
			if (Param.Options != null) {
				IDisposable disposable = Param.Options as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}

			opts        = new Hashtable();

			foreach (string ss in sarr) {
				transl      = ss.Split('=');
				if (transl.Length == 2) {
					opts[transl[0]] = transl[1];
				}
			}
			Param.Options = opts;
		}

		/// <summary>
		/// Load all external DLLs found in Path
		/// </summary>
		public static void LoadExternalTypes(string Path) {
			string filename;
			FileInfo f;
			Assembly ass;
			string[] liste = null;
			ass = null;
			f = null;
			filename = null;

			if (Path == null)
				return;

			if (!Directory.Exists(Path))
				return;

			liste = Directory.GetFiles(Path,"*.dll");
			foreach (string fname in liste) {
				ass = null;
				try {
					ass = Assembly.LoadFrom(fname);
				} catch (Exception) {
					MessageBox.Show("Failed to load assembly "+fname);
					continue;
				} finally {
					f = new FileInfo(fname);
					if (ExternalTypes == null)
						ExternalTypes = new Hashtable();
					filename                   = f.Name.ToUpper();
					filename                   = filename.Substring(0,filename.Length - 4);
					ExternalTypes[filename]    = ass;
					NumberOfExternalTypes++;
				}
			}
		}

		/// <summary>
		/// Restore the parameter value for a list of given parameters
		/// </summary>
		public static void RestoreParameterValue(IParameter[] Parameters, Hashtable cfg) {
			IParameter par;
			int i;
			IParameter[] parr = null;
			par = null;
			GroupOfFields group = null;
			parr = Parameters;
			for (i = 0 ; i < parr.Length ; i++) {
				par = parr[i];
				par.Value      = (string)cfg[par.Name];
				if (par.Type == DataToolTypes.CMN_Group) {
					group = (GroupOfFields)par;
					RestoreParameterValue(group.Parameters,cfg);
				}
			}
		}

		/// <summary>
		/// Backup the parameter value for a list of given parameters
		/// </summary>
		public static void BackupParameterValue(IParameter[] Parameters, Hashtable cfg) {
			IParameter par;
			int i;
			IParameter[] parr = null;
			par = null;
			GroupOfFields group = null;
			parr = Parameters;
			for (i = 0 ; i < parr.Length ; i++) {
				par = parr[i];
				cfg[par.Name]   = par.Value;
				if (par.Type == DataToolTypes.CMN_Group) {
					group = (GroupOfFields)par;
					BackupParameterValue(group.Parameters,cfg);
				}
			}
		}
	}
}
