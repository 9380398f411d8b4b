/*
 * Holds one report definition read from a REPORT XML element: its name, group, icon, an XPath
 * query with %%name%% placeholders, an XSLT stylesheet path and a list of parameters. The instance
 * Build puts the parameter values into the query and runs it against each data manager's exported
 * data. It gathers the matches under a new REPORT root in a temporary file and, unless only XML is
 * wanted, transforms that file with the stylesheet, passing the parameters as XSLT arguments. The
 * static Build exports a single item instead and takes the stylesheet from its model node's
 * STYLESHEET attribute. Both end in MoveResult, which moves the temporary result to a destination
 * when one is given, and SaveACopy writes the definition back in the layout the constructor reads.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Xml.Xsl ;
using System.Xml.XPath ;
using Parameters;
using System.Drawing;
using System.Windows.Forms;

namespace DataToolBox
{
	/// <summary>
	/// Summary description for Report.
	/// </summary>
	public class Report
	{
		/// <summary>
		/// XPath is the raw query with placeholders; FileName is the BaseURI of the document the
		/// definition came from and is the target of Save.
		/// </summary>
		string myName ;
		string XPath ;
		string StyleSheet;
		string FileName;
		string myIcon;
		/// <summary>
		/// Holds IParameter instances; their Value is read at build time, so values changed between
		/// calls take effect in the next build.
		/// </summary>
		ArrayList ParamList;
		Image prvIcon = null;

		public string Name 
		{
			get { return myName;}
			set {myName = value;}
		}
		public string Query
		{
			get {return XPath;}
			set {XPath = value;}
		}
		public string Group;
		public Image Icon
		{
			get { return prvIcon;}
		}
		public string Style
		{
			get { return StyleSheet;}
		}
		public ArrayList Parameters
		{
			get { return ParamList;}
		}
		/// <summary>
		/// The defaults cover a null ReportDef or missing children: the name noname, the query //,
		/// and no stylesheet. Child elements are matched by exact uppercase name and others are
		/// ignored; a repeated QUERY or STYLESHEET keeps the last one.
		/// </summary>
		public Report(XmlNode ReportDef)
		{
			myName = "noname";
			Group = null;
			myIcon = null;
			XPath = "//";
			StyleSheet = "";
			prvIcon = null;
			IParameter P = null;

			ParamList = new ArrayList();

			if(ReportDef != null)
			{
				FileName = ReportDef.OwnerDocument.BaseURI;
				myName = DataSource.GetAttrValue(ReportDef,"NAME");
				Group = DataSource.GetAttrValue(ReportDef,"GROUP");
				// SetIcon leaves the icon null when the attribute is empty or names no existing
				// file.
				SetIcon(DataSource.GetAttrValue(ReportDef,"ICON"));
				if(ReportDef.HasChildNodes)
				{
					foreach(XmlNode N in ReportDef.ChildNodes)
					{
						if(N.Name == "QUERY")
							XPath = N.InnerText;
						if(N.Name == "STYLESHEET")
							StyleSheet = WorkspaceDef.RelativeToAbsolutePath(N.InnerText);
						if(N.Name == "PARAMETER")
						{
							P = ParametersManager.BuildParameter(N);

							ParamList.Add(P);
						}
					}
				}
			}
		}
		/// <summary>
		/// Same defaults as the XML constructor but with a null FileName, so Save would throw here
		/// because new Uri rejects a null string; SaveACopy still works.
		/// </summary>
		public Report()
		{
			myName = "noname";
			Group = null;
			myIcon = null;
			XPath = "//";
			StyleSheet = "";
			prvIcon = null;
			FileName = null;
			ParamList = new ArrayList();
		}

		private string BuildXPath()
		{
			string Result = XPath;
			if(!string.IsNullOrEmpty(Result) && ParamList.Count > 0)
			{
				foreach(IParameter PR in ParamList)
					Result = Result.Replace(String.Format("%%{0}%%",PR.Name),PR.Value);
			}
			return Result;
		}

		public void SetIcon(string iconpath)
		{
			if(!string.IsNullOrEmpty(iconpath)) {
				iconpath = WorkspaceDef.RelativeToAbsolutePath(iconpath);
				if(System.IO.File.Exists(iconpath))
				{
					prvIcon = Image.FromFile(iconpath);
					// The resolved absolute path is kept so SaveACopy can turn it back into a
					// relative one.
					myIcon = iconpath;
				}
			}
		}
		public void SaveACopy(string filename)
		{
			XmlNode N=null;
			XmlDocument D = null;

			XmlAttribute A = null;
			D = new XmlDocument();
			N = D.CreateElement("REPORT");
			
			A = D.CreateAttribute("NAME");
			A.Value = myName;
			N.Attributes.Append(A);
			A = D.CreateAttribute("ICON");
			A.Value = WorkspaceDef.AbsoluteToRelativePath(myIcon);
			N.Attributes.Append(A);
			A = D.CreateAttribute("GROUP");
			A.Value = Group;
			N.Attributes.Append(A);

			D.AppendChild(N);
			N = D.CreateElement("QUERY");
			N.InnerText = XPath;
			D.DocumentElement.AppendChild(N);
			N = D.CreateElement("STYLESHEET");
			N.InnerText =  WorkspaceDef.AbsoluteToRelativePath(StyleSheet);
			D.DocumentElement.AppendChild(N);
			foreach(IParameter PR in ParamList)
				D.DocumentElement.AppendChild(D.ImportNode(PR.XmlDefinition,true));
			D.Save(filename);
	
			
		}
		public void Save()
		{
			// FileName is a URI taken from BaseURI, so LocalPath turns it into a file-system path.
			SaveACopy(new Uri(FileName).LocalPath);
		}
		/// <summary>
		/// Only the first entry of Items is used. Returns null when Items is empty, the item has no
		/// source or model node, or the export has no root; otherwise returns the path of the XML
		/// or HTML result.
		/// </summary>
		public static string Build(GeneralManager GMan, ArrayList Items, string DestFile, bool ShowXMLOnly)
		{
			string ss = null;
			string ReturnedValue = null;
			if(Items.Count>0)
			{
				XmlDocument D=null;
				ss = null;
				XmlNode   N = (XmlNode) Items[0];
				DataManager Src = GMan.GetItemSource(N);
				if(Src == null) return null;
				XmlNode NN = Src.GetModelNode(N);

				string TmpSrc=null;
				string TmpDest=null;
				D=null;
				string FinalOut=null;
			
			
 
				if(NN != null)
				{
					TmpSrc = GenerateTempFileName();
                    
					D = new XmlDocument();
					GMan.ExportItem(D,null,N);
					if(D.DocumentElement == null) 
						return null;
					// An XML 1.0 declaration is put before the root before the export is saved to
					// the temporary file.
					XmlDeclaration xmlDeclaration = D.CreateXmlDeclaration("1.0", null, null);
					XmlElement root = D.DocumentElement;
					D.InsertBefore(xmlDeclaration, root);
					D.Save(TmpSrc);

					// ShowXMLOnly skips the stylesheet lookup, so the raw export is returned with
					// the .xml extension.
					if(!ShowXMLOnly)
						ss =   DataSource.GetAttrValue(NN,"STYLESHEET");
					if(!string.IsNullOrEmpty(ss) )
							ss = WorkspaceDef.RelativeToAbsolutePath(ss);
					else
						ss = null;
					if(ss != null) 
					{
						TmpDest = GenerateTempFileName();
						XslCompiledTransform proc = new XslCompiledTransform(); 
						try {
							proc.Load(ss);
							proc.Transform(TmpSrc, TmpDest); 
							ReturnedValue = TmpDest;
							FinalOut   = ".html";
						} catch (Exception e) when (e is XmlException || e is XsltException) {
							System.Windows.Forms.MessageBox.Show(
								"MADCAT caught a XSLT exception. Transformation failed." +
								"\r\nException is :" + e.Message, 
								"XSLT transformation error", 
								MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
							ReturnedValue = TmpSrc;
							FinalOut   = ".xml";
						}
					}
					else {
						ReturnedValue = TmpSrc;
						FinalOut   = ".xml";
					}
				}
				// FinalOut is the extension appended to DestFile, e.g. a DestFile of out with a
				// successful transform becomes out.html.
				if(DestFile != null)
					return MoveResult(ReturnedValue,DestFile + FinalOut);
				else
					return ReturnedValue;
			}
			return null;
		
			
		}
		public static string Build(GeneralManager GMan, ArrayList Items, bool ShowXMLOnly)
		{
			return Report.Build(GMan,Items,null,ShowXMLOnly);
		}
		/// <summary>
		/// Deletes an existing DestFile, then moves the result there. On failure a message is shown
		/// and the temporary path is returned, so the caller gets the file that actually holds the
		/// result; a null argument returns result_file unchanged.
		/// </summary>
		static private string MoveResult(string result_file, string DestFile)
		{
			if(result_file != null && DestFile != null)
			{
				if(File.Exists(DestFile))
					try {
						File.Delete(DestFile);
					}
					catch (System.UnauthorizedAccessException ) {
						System.Windows.Forms.MessageBox.Show(
					
							"You don't have permission to overwrite file '"+DestFile +
							"'. Temporary file is '" + result_file + "'.",
							"File error", 
							MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);		
					}
				try {
					File.Move(result_file,DestFile);

					result_file = DestFile;
				}
				catch (System.UnauthorizedAccessException ) {
					System.Windows.Forms.MessageBox.Show(
						"You don't have permission to create file '"+DestFile +
						"'. Temporary file is '" + result_file + "'.",
						"File error", 
						MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);		
				}
				catch(Exception E) {
					System.Windows.Forms.MessageBox.Show(E.Message,"File error",
						MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				}

			}
			return result_file;
		}
		/// <summary>
		/// Builds TMP followed by a random number below 100000 in the temp folder, drawing again
		/// until no file has that name; the file itself is not created here.
		/// </summary>
		static private string GenerateTempFileName()
		{
			string TmpFile=null; 
			Random r=null;
			string Dir=null;
			TmpFile="";
			Dir = Path.GetTempPath();
			r = new Random((int) DateTime.Now.Ticks);
			
			do {
				int rint = r.Next(100000);
				TmpFile = Path.Combine(Dir, "TMP" + rint.ToString());
			} while(File.Exists(TmpFile));
			
			return TmpFile;
		}
		/// <summary>
		/// Creates a REPORT root with DATE and NAME attributes, then, for each data manager whose
		/// data has a root, exports that data into a fresh document, runs the substituted query
		/// from its root and copies every match under the REPORT root.
		/// </summary>
		public string Build(GeneralManager GMan, string DestFile, bool ShowXMLOnly)
		{
		
			XmlDocument TransformDoc = null, TmpDoc = null;
			XmlAttribute S;
			XmlNode resultnode =null;
			string TmpFile, ResultFile=null;
			TmpDoc = new XmlDocument();
			TransformDoc = new XmlDocument();
			ResultFile = null;
			resultnode = TmpDoc.CreateElement("REPORT");
			S = TmpDoc.CreateAttribute("DATE");
			S.Value = DateTime.Now.ToString();
			resultnode.Attributes.Append(S);			
			S = TmpDoc.CreateAttribute("NAME");
			S.Value = this.Name;
			resultnode.Attributes.Append(S);			
			TmpDoc.AppendChild(resultnode);


			string RealXPath = BuildXPath();
			if(!string.IsNullOrEmpty(RealXPath))
				foreach(DataManager Src in GMan.DataManagers)
				{
					//1st add DATA nodes to TmpDoc
					TransformDoc = new XmlDocument();
					if(Src.DB.Data.DocumentElement == null) continue;
					GMan.ExportItem(TransformDoc,TransformDoc.DocumentElement,Src.DB.Data.DocumentElement);
					XmlNodeList NL = TransformDoc.DocumentElement.SelectNodes(RealXPath);
					if(NL.Count>0)
						foreach(XmlNode N in NL)
							GMan.ExportItem(TmpDoc,TmpDoc.DocumentElement,N);
				}
			// A report with no matches still produces a file holding the empty REPORT element.
			if(TmpDoc.DocumentElement == null) return null;
			
			TmpFile = GenerateTempFileName();
			
			XmlDeclaration xmlDeclaration = TmpDoc.CreateXmlDeclaration("1.0", null, null);
			XmlElement root = TmpDoc.DocumentElement;
			TmpDoc.InsertBefore(xmlDeclaration, root);
			TmpDoc.Save(TmpFile);

			string sheeet = this.StyleSheet;
			// The transform runs only when a stylesheet is set, exists on disk and ShowXMLOnly is
			// false; otherwise the gathered XML is the result.
			if(!string.IsNullOrEmpty(sheeet) && !ShowXMLOnly && System.IO.File.Exists(sheeet))
			{
				ResultFile = GenerateTempFileName();
				XslCompiledTransform proc = new XslCompiledTransform(); 
				XsltArgumentList XParams = new XsltArgumentList();

				foreach(IParameter PR in ParamList)
					XParams.AddParam(PR.Name,"",PR.Value);
				try {
					proc.Load(sheeet);
					// The using block closes the writer, and with it the result file, before
					// MoveResult touches it.
					using (XmlWriter W = System.Xml.XmlWriter.Create(ResultFile))
						proc.Transform(TmpFile, XParams, W); 
				} catch (Exception e) when (e is XmlException || e is XsltException) {
					System.Windows.Forms.MessageBox.Show(
						"MADCAT caught a XSLT exception. Transformation failed." +
						"\r\nException is :" + e.Message, 
						"XSLT transformation error", 
						MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					ResultFile = TmpFile;
				}
			}
			else
				ResultFile = TmpFile;
			// Unlike the static Build, no extension is appended here, so DestFile must carry its
			// own.
			return MoveResult(ResultFile,DestFile);
		}
		public string Build(GeneralManager GMan,bool ShowXMLOnly)
		{	
			return Build(GMan,(string)null,ShowXMLOnly);
		}
	}
}
