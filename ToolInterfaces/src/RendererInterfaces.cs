using System.Collections;
using System.Windows.Forms;
using System.Xml;
using ToolInterfaces;

namespace RendererInterfaces
{
	/// <summary>
	/// Contrat d'un afficheur (renderer) : il présente les enfants d'un item dans le panneau
	/// que lui donne son contexte.
	/// </summary>
	public interface IRenderer
	{
		XmlNode ParentItem { get; }

		event IWorkspaceForm.SelectionEventHandler ItemSelectionChanged;
		event IWorkspaceForm.DragDropEventHandler ItemDrag;
		event IWorkspaceForm.DragDropEventHandler Drop;
		event IWorkspaceForm.DragDropEventHandler DragOver;
		event IWorkspaceForm.DisplayEventHandler RootItemChanged;

		void Init(IRendererContext Context);
		void SetMode(string Name);
		void SetMode(string Name, string Options);
		void ApplyUserSettings(object Settings);
		object GetUserSettings();
		void Terminate();
	}

	/// <summary>
	/// Ce que la fenêtre hôte donne à son afficheur.
	/// </summary>
	public interface IRendererContext
	{
		IWorkspaceForm ParentForm { get; }
		DataPacket DataContext { get; }
		ContextMenuStrip Menu { get; }
		Panel ParentControl { get; }
	}

	/// <summary>
	/// Outils communs aux afficheurs.
	/// </summary>
	public static class RenderersToolBox
	{
		/// <summary>
		/// Décode les options d'affichage (attribut RENDEROPTIONS du modèle), de la forme
		/// "cle=valeur,cle=valeur". Les clés sont rendues en minuscules.
		/// </summary>
		public static Hashtable DecodeOptions(string options)
		{
			Hashtable opts = new Hashtable();
			string[] pair;

			foreach (string o in options.Split(','))
			{
				pair = o.Split(new char[] { '=' }, 2);
				if (pair.Length == 2)
					opts[pair[0].Trim().ToLower()] = pair[1].Trim();
			}
			return opts;
		}
	}
}
