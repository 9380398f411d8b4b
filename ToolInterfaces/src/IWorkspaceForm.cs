/*
 * Declares the contract for a workspace window that displays items from an XML information base.
 * It declares the events raised when items are added, changed, deleted or undeleted, when the root
 * item, selection or clipboard changes, and on paste, together with the argument classes those
 * events carry. Its properties give the window's data manager, model, workspace, database, root
 * item, visibility flags, tooltip, toolbars and renderer menu. ToolBarItemCollection groups
 * toolbar items by the object that owns them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace ToolInterfaces
{
    public interface IWorkspaceForm 
    {
		#region Evènements de la fenêtre
		public delegate void ItemEventHandler(object Form, ItemEventArgs e);
		public delegate void EventHandler(object Form);
        public delegate void SelectionEventHandler(object Form, SelectionEventArgs e);
        public delegate void DisplayEventHandler(object Form, DisplayEventArgs e);
        public delegate void DragDropEventHandler(object Form, DragDropEventArgs e);

        event ItemEventHandler ItemAdded;
        event ItemEventHandler ItemChanged;
        event ItemEventHandler ItemDeleted;
        event ItemEventHandler ItemUnDeleted;
        event DisplayEventHandler RootItemChanged;
        event EventHandler Refresh;
        event SelectionEventHandler SelectionChanged;
        event SelectionEventHandler ClipboardChanged;
        event SelectionEventHandler SelectionPaste;
       
        /// <summary>
        /// argument de l'évènement lorsqu'un élément est ajouté, supprimé ou modifié
        /// dans le workspace
        /// </summary>
        public class ItemEventArgs 
        {
            public XmlNode NewItem, OldItem;
            public XmlNode ParentItem;
            
            /// <summary>
            /// Sets only NewItem; OldItem and ParentItem keep their default of null.
            /// </summary>
            public ItemEventArgs(XmlNode itm) 
            {
                NewItem = itm;
            }

            public ItemEventArgs() 
            {
                NewItem = null;
                OldItem = null;
                ParentItem = null;
            }
        }

        /// <summary>
        /// Disposable so that a handler can release the DisplayedItems list when the event is
        /// finished with.
        /// </summary>
        public class DisplayEventArgs : System.IDisposable
        {
            public XmlNode ParentItem;
            public ArrayList DisplayedItems;
            /// <summary>
            /// Neither constructor sets ReadOnly, so it starts as false until assigned.
            /// </summary>
            public bool ReadOnly;

            public DisplayEventArgs(XmlNode itm) 
            {
                ParentItem = itm;
                DisplayedItems = null;
            }

            public DisplayEventArgs() 
            {
                DisplayedItems = null;
                ParentItem = null;
            }

            private void ReleaseDisplayedItems()
            {
                if(DisplayedItems != null)
                {
                    // The list is disposed only when the object held in DisplayedItems also
                    // implements IDisposable; otherwise it is left untouched.
                    System.IDisposable disposable = DisplayedItems as System.IDisposable;
                    if(disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            /// <summary>
            /// Releases DisplayedItems only when disposing is true, as passed by the public
            /// Dispose; a call with false does nothing here.
            /// </summary>
            protected virtual void Dispose(bool disposing) 
            {
                if(disposing) 
                {
                    ReleaseDisplayedItems();
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                // Suppressing finalization keeps a finalizer added by a derived class from running
                // after an explicit Dispose.
                System.GC.SuppressFinalize(this);
            }

        }

        public class SelectionEventArgs 
        {
            public ArrayList Selection;

            /// <summary>
            /// Stores the given list reference as is; the parameterless constructor leaves
            /// Selection null, so handlers need to check it before use.
            /// </summary>
            public SelectionEventArgs(ArrayList l) 
            {
                Selection = l;
            }

            public SelectionEventArgs() 
            {
                Selection = null;
            }
        }

        /// <summary>
        /// Has no constructor, so DragArgs, Data and TargetNode all start null until assigned.
        /// </summary>
        public class DragDropEventArgs 
        {
            public DragEventArgs DragArgs;
            public DataPacket Data;
            public XmlNode TargetNode;        
        }
		#endregion

		IDataManager DataManager { get; }
        IDataModel Model { get; }
        IWorkspace Workspace { get; }
        bool TreeVisible { get; set; }
        bool ToolBarVisible { get; set; }
        bool RenderersVisible { get; set; }
        System.Windows.Forms.ToolTip Tip { get; }
        IWorkspaceForm.ToolBarItemCollection ToolBarItems { get; }
        System.Windows.Forms.ToolStrip ToolBars { set; }
        IDatabase Database { get; }
        XmlNode RootItem { get; }
        ContextMenuStrip RendererContextMenu { get; }

        /// <summary>
        /// 'Utilisé pour faire correspondre 1 contrôle à 1 groupe d'items. 
        /// Sert pour la gestion de l'affichage des ToolBars
        /// </summary>
        public class ToolBarItemCollection 
        {
            /// <summary>
            /// Maps each owner object to the ToolStripItem array registered for it.
            /// </summary>
            private System.Collections.Hashtable Items;

            public void Add(object Owner, ToolStripItem[] Items) 
            {
                // Hashtable.Add throws ArgumentException when Owner is already registered and
                // ArgumentNullException when Owner is null, so each owner can be added once.
                this.Items.Add(Owner, Items);
            }

            public ToolStripItem[] Get(object Owner) 
            {
                // The Hashtable indexer returns null for a missing key, so Get(x) before Add(x,
                // ...) returns null, as it also does for an owner added with a null array.
                if (Items[Owner] != null) 
                {
                    return (ToolStripItem[])Items[Owner];
                } else 
                {
                    return null;
                }
            }

            public ToolBarItemCollection() 
            {
                // The table is created here, so Add and Get work on any instance built through
                // this constructor.
                Items = new System.Collections.Hashtable();
            }
        }
    }
}
