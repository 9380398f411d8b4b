using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using LogManager;


namespace ToolInterfaces
{
	/// <summary>
	/// Summary description for IWorkspace.
	/// </summary>
	public interface IWorkspace 
	{
        public delegate void BaselineEventHandler(object Baseline, BaselineEventArgs e);
        public delegate void AccessRightsEventHandler();
        public delegate void DatabaseEventHandler(object Workspace);
        public delegate void ProjectReloadedEventHandler(IDataManager Manager, IDataSource Source);

        event BaselineEventHandler BaselineChanged;     // provoke le rafraîchissement de tous les panneaux
		event BaselineEventHandler BaselineReferenceChanged;    // provoque le rafraîchissement de la référence
        event AccessRightsEventHandler AccessRightsChanged;
        event DatabaseEventHandler DatabaseSaved;
        event ProjectReloadedEventHandler ProjectReloaded;     // une source de données a été relue

        /// <summary>
        /// Permet de savoir si le workspace est exécuté en mode commande où s'il nécessite
        /// la présence d'un utilisateur
        /// </summary>
        bool IsInCommandLineMode { get; }

        /// <summary>
        /// Le workspace est en lecture seule
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Retourne la ligne de base courante.
        /// </summary>
        IBaseline Baseline { get; }

        /// <summary>
        /// Retourne le gestionnaire de base de données que le workspace utilise.
        /// </summary>
        IDataManager DatabaseManager { get; }
        
        Hashtable UserProfileForTools { get; }
        Hashtable UserProfileForRenderers { get; }
        Hashtable UserProfileForAttributes { get; }

        void SetActionsState(XmlNode n);
        void AppendActions(ToolStripItemCollection MenuItems, System.EventHandler Hdl);
        System.Windows.Forms.DialogResult RunActionWizard(string Title, ArrayList Parameters);
        void InitializeToolStrip(ToolStrip ts);
        void SaveFormLayout(string id, Form frm, Object userDefinedPrefs);
        void SaveFormLayout(string id, Form frm);
        Object RestoreFormLayout(string id, Form frm);
        void ShowItem(XmlNode Item);
        DataPacket PerformSearch(XmlNode root, string XQuery);
        string GetItemSource(XmlNode Item);
        string GetItemTypeDescription(XmlNode Item);
        void SetFormTitle();
        void SetFormTitle(string Info);
        void RefreshAll();
        bool IsAccessGranted(string Action);
        bool IsAccessGranted(string Action, string ItemName);
        string AbsoluteToRelativePath(string p);
        string RelativeToAbsolutePath(string p);

        /// <summary>
        /// Utilisé pour ouvrir un workspace.
        /// </summary>
        /// <param name="WorkspacePath">le chemin</param>
        void RunWorkspace(string WorkspacePath);
        
       

    }
}
