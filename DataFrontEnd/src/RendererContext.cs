/*
 * Carries what a renderer needs from its workspace form: data packet, parent panel, menu, log and
 * per-renderer user settings. Setting handler creates the renderer, names the log author, and
 * binds the settings table stored under that handler's name; clearing it terminates and disposes
 * the renderer. Clone and CopyTo give the copy the same renderer, handler, settings table, log and
 * data objects rather than new ones.
 */
using System;
using ToolInterfaces;
using RendererInterfaces;
using DataToolBox;
using System.Windows.Forms;
using LogManager;
using System.Collections;
using Parameters;

namespace DataFrontEnd
{
	public class RendererContext:IRendererContext,ICloneable
	{
		public string mode;
		public string options;
		private DataPacket datapack;
		private Panel ctrlpanel; 
		private ContextMenuStrip contextmenu;
		private IWorkspaceForm frm;
		private Hashtable myConfigSet;
		private LogbookWriter log;
		private RendererHandler my_handler;
		private IRenderer my_renderer;
		
		public RendererHandler handler{
			get{return my_handler;}
			set{
				my_handler=value;
				if(value!=null){
					my_renderer=value.CreateInstance();
					log.Author=value.Name;
					// With no form the table stays null, so GetUserConfig restores nothing until
					// SetUserConfig creates one.
					myConfigSet=frm!=null?(Hashtable)frm.Workspace.UserProfileForRenderers[value.Name]:null;}
				else{
					// Copies made by Clone or CopyTo hold this same renderer, so terminating it
					// here affects them too.
					if(my_renderer != null)
						my_renderer.Terminate();
					if(my_renderer is IDisposable)
						((IDisposable)my_renderer).Dispose();
					my_renderer=null;}}}
		public IRenderer renderer{
			get{return my_renderer;}}
		public virtual DataPacket DataContext{
			get{return datapack;}
			set{datapack=value;}}
		public virtual Panel ParentControl{
			get{return ctrlpanel;}
			set{ctrlpanel=value;}}
		public virtual ContextMenuStrip Menu{
			get{return contextmenu;}
			set{contextmenu=value;}}
		public virtual IWorkspaceForm ParentForm{
			get{return frm;}}
		public virtual ILogbookWriter Log{
			get{return log;}}
		public virtual void GetUserConfig(IParameter[] Parameters){
			if(myConfigSet!=null)
				ParametersManager.RestoreParameterValue(Parameters,myConfigSet);
		}
		public virtual void SetUserConfig(IParameter[] Parameters){
			// On first save the table is created and, when a form exists, stored under the
			// handler's name so later contexts for that renderer find it; handler must be set in
			// that case.
			if(myConfigSet==null){
				Hashtable c=new Hashtable();
				myConfigSet=c;
				if(frm!=null)
					frm.Workspace.UserProfileForRenderers[my_handler.Name]=c;}
			ParametersManager.BackupParameterValue(Parameters,myConfigSet);
		}
		public virtual object Clone(){
			RendererContext dest=new RendererContext(frm);
			dest.my_renderer=my_renderer;
			dest.my_handler=my_handler;
			dest.myConfigSet=myConfigSet;
			dest.log=log;
			dest.mode=mode;
			dest.options=options;
			dest.datapack=datapack;
			dest.ctrlpanel=ctrlpanel;
			dest.contextmenu=contextmenu;
			return dest;
		}
		/// <summary>
		/// Overwrites every field of an existing dest, its form included.
		/// </summary>
		public void CopyTo(RendererContext dest){
			dest.my_renderer=my_renderer;
			dest.my_handler=my_handler;
			dest.myConfigSet=myConfigSet;
			dest.log=log;
			if(mode!=null)
				dest.mode=(string)mode.Clone();
			else
				dest.mode=null;
			if(options!=null)
				dest.options=(string)options.Clone();
			else
				dest.options=null;
			dest.datapack=datapack;
			dest.ctrlpanel=ctrlpanel;
			dest.contextmenu=contextmenu;
			dest.frm=frm;
		}
		public RendererContext(IWorkspaceForm frm)
		{
			this.frm=frm;
			myConfigSet=null;
			log=new LogbookWriter();
		}
	}
}
