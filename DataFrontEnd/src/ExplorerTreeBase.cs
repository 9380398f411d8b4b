/*
 * Relays workspace item notifications to a display control on the control's UI thread.
 * BindToWorkspaceForm stores the workspace form, wraps the five DBExplorer_ handlers in delegate
 * fields, and subscribes them to the form's item and root events. Each handler then packs the
 * affected XmlNode into a one-element array and calls myControl.Invoke with one of four node
 * delegates, so the tree update runs on the thread that owns the control. Unbind, reached through
 * Dispose(true), removes the same stored delegates from the form. myControl and the four node
 * delegates must be assigned before the first notification arrives, since the handlers and
 * properties dereference them.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

using System.Xml.XPath;
using System.Data.OleDb;

using LogManager;
using Parameters;
using ToolInterfaces;
using ItemTypeHandler;

using Crom.Controls;

namespace DataFrontEnd
{
	/// <summary>
	/// Base for a tree control to visualize the items in the database
	/// </summary>
	/// <remarks>
	/// <para>
	/// An ExplorerTreeBase implementation is visual control which displays the items of
	/// the database in a tree. The tree can be manipulated to open or move items,
	/// or to navigate through the database.
	/// </para>
	/// </remarks>
    public class ExplorerTreeBase:IExplorerTree, IDisposable
    {
        /// <summary>
        /// Adds a new TreeNode to the Tree. Thread-safe prototype
        /// </summary>
        /// <param name="Item"/>
        /// <remarks>
        ///		myControl.Invoke( <see cref="ExplorerTreeBase.NodeCreationHandler"/>, new object[] { Item });
        /// </remarks>
        protected delegate void TreeAddItemHandler(XmlNode Item);
        /// <summary>
        /// Changes a TreeNode into the Tree. prototype
        /// </summary>
        /// <param name="Item"/>
        /// <seealso cref="ExplorerTreeBase.TreeAddItemHandler">TreeAddItemHandler</seealso>
        protected delegate void TreeChangeItemHandler(XmlNode Item);
        /// <summary>
        /// Changes a Root TreeNode into the Tree. prototype
        /// </summary>
        /// <param name="Item"/>
        /// <seealso cref="ExplorerTreeBase.TreeAddItemHandler">TreeAddItemHandler</seealso>
        protected delegate void TreeChangeRootItemHandler(XmlNode Item);
        /// <summary>
        /// Deletes a TreeNode from the Tree. prototype
        /// </summary>
        /// <param name="Item"/>
        /// <seealso cref="ExplorerTreeBase.TreeAddItemHandler">TreeAddItemHandler</seealso>
        protected delegate void TreeDeleteItemHandler(XmlNode Item);

        /// <summary>The control displaying the data</summary>
        protected Control myControl;
		/// <summary>The associated WorkspaceForm object</summary>
		protected IWorkspaceForm Explorer;

        /// <summary>Delegate for thread-safe TreeAddItemHandler</summary>
        /// <remarks>
        /// myControl.Invoke( <see cref="ExplorerTreeBase.NodeCreationHandler"/>, new object[] { Item });
        /// </remarks>
        protected TreeAddItemHandler NodeCreationHandler;
        /// <summary>Delegate for thread-safe TreeChangeItemHandler</summary>
        protected TreeChangeItemHandler NodeEditionHandler;
        /// <summary>Delegate for thread-safe TreeDeleteItemHandler</summary>
        protected TreeDeleteItemHandler NodeDeletionHandler;
        /// <summary>Delegate for thread-safe TreeChangeRootItemHandler</summary>
        protected TreeChangeRootItemHandler RootHandler;

		/// <summary>Delegate to handle Save event</summary>
		/// <seealso cref="IWorkspace.DatabaseEventHandler"/>
		protected IWorkspace.DatabaseEventHandler DatabaseSavedHandler;

		/// <summary>Delegate to handle BaselineReferenceChanged event</summary>
		/// <seealso cref="IWorkspace.BaselineEventHandler"/>
		protected IWorkspace.BaselineEventHandler BaselineReferenceChangedHandler;

		/// <summary>Delegate to handle ItemAdded event</summary>
		/// <seealso cref="IWorkspaceForm.ItemEventHandler"/>
		protected IWorkspaceForm.ItemEventHandler ItemAddedHandler;
		/// <summary>Delegate to handle ItemChanged event</summary>
		/// <seealso cref="IWorkspaceForm.ItemEventHandler"/>
		protected IWorkspaceForm.ItemEventHandler ItemChangedHandler;
		/// <summary>Delegate to handle ItemDeleted event</summary>
		/// <seealso cref="IWorkspaceForm.ItemEventHandler"/>
		protected IWorkspaceForm.ItemEventHandler ItemDeletedHandler;
		/// <summary>Delegate to handle ItemUnDeleted event</summary>
		/// <seealso cref="IWorkspaceForm.ItemEventHandler"/>
		protected IWorkspaceForm.ItemEventHandler ItemUnDeletedHandler;
		/// <summary>Delegate to handle RootItemChangedHandler event</summary>
		/// <seealso cref="IWorkspaceForm.DisplayEventHandler"/>
		protected IWorkspaceForm.DisplayEventHandler RootItemChangedHandler;

        /// <summary>
        /// Handler to add a new TreeNode to the Tree
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        protected void DBExplorer_ItemAdded(Object sender, IWorkspaceForm.ItemEventArgs e)
		{
			// Control.Invoke takes the delegate's arguments as an object array, and the single
			// element becomes the Item parameter of TreeAddItemHandler. Invoke blocks the raising
			// thread until the UI thread has run the delegate, so the tree is already updated when
			// this returns. Invoke also throws if myControl has no window handle yet.
			object[] param = new object[1];
			param[0] = e.NewItem;
			myControl.Invoke(NodeCreationHandler, param);
		}

        /// <summary>
        /// Handler to update a changed TreeNode into the Tree
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        protected void DBExplorer_ItemChanged(Object sender, IWorkspaceForm.ItemEventArgs e)
		{
			// Uses the same marshalling as the add case, but passes the item's new state so the
			// edition delegate receives the item as it is after the change.
			object[] param = new object[1];
			param[0] = e.NewItem;
			myControl.Invoke(NodeEditionHandler, param);
		}

        /// <summary>
        /// Handler to remove a changed TreeNode off to the Tree
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
		protected void DBExplorer_ItemDeleted(Object sender, IWorkspaceForm.ItemEventArgs e)
		{
			// A deleted item is identified by OldItem, not NewItem as in the other handlers,
			// because the node to remove matches the item's state before deletion.
			object[] param = new object[1];
			param[0] = e.OldItem;
			myControl.Invoke(NodeDeletionHandler, param);
		}

        /// <summary>
        /// Handler to undelete a changed TreeNode off to the Tree
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
		protected void DBExplorer_ItemUnDeleted(Object sender, IWorkspaceForm.ItemEventArgs e)
		{
			// An undeleted item reappears in the tree the same way a newly added one does, so it
			// goes through the creation delegate rather than a dedicated one.
			object[] param = new object[1];
			param[0] = e.NewItem;
			myControl.Invoke(NodeCreationHandler, param);
		}

        /// <summary>
        /// Handler to change the root TreeNode in the Tree
        /// </summary>
        /// <param name="sender"/>
        /// <param name="e"/>
        protected void DBExplorer_RootItemChanged(Object sender, IWorkspaceForm.DisplayEventArgs e)
		{
			// The display event carries the new root as ParentItem, and RootHandler receives it as
			// its Item argument.
			object[] param = new object[1];
			param[0] = e.ParentItem;
			myControl.Invoke(RootHandler, param);
		}
		
		#region IItemDocument (partial)
		/// <summary>
		/// Set to true to show the control, set to false to hide it
		/// </summary>
		public virtual bool Visible
		{
			// Both accessors pass straight through to myControl, so visibility is the control's
			// own state and no copy is kept here.
			get { return myControl.Visible; }
			set { myControl.Visible = value; }
		}

		/// <summary>
		/// Tree context menu
		/// </summary>
		/// <remarks>
		/// This property can be set to assign a Context Menu to the tree.
		/// The menu is displayed for any click on the tree
		/// </remarks>
		public virtual ContextMenuStrip TreeContextMenu
		{
			// Assigning null removes the menu from the control. The menu belongs to the whole
			// control, not to any particular node, which is why it shows for any click on the
			// tree.
			get { return myControl.ContextMenuStrip; }
			set { myControl.ContextMenuStrip = value; }
		}

		/// <summary>
		/// A root item different than the explorer root has been selected
		/// </summary>
		public virtual event IWorkspaceForm.DisplayEventHandler RootItemChanged;

		/// <summary>
		/// Raised when a drag is made over the control
		/// </summary>
		public virtual event IWorkspaceForm.DragDropEventHandler DragOver;

		/// <summary>
		/// Raised when a drop is made over the control
		/// </summary>
		public virtual event IWorkspaceForm.DragDropEventHandler Drop;

		/// <summary>
		/// Raised when an item is dragged
		/// </summary>
		public virtual event IWorkspaceForm.DragDropEventHandler ItemDrag;

		protected void raise_RootItemChanged(object sender, IWorkspaceForm.DisplayEventArgs e)
		{
			if (RootItemChanged != null)
				RootItemChanged(sender, e);
		}

		protected void raise_DragOver(object sender, IWorkspaceForm.DragDropEventArgs e)
		{
			if (DragOver != null)
				DragOver(sender, e);
		}

		protected void raise_Drop(object sender, IWorkspaceForm.DragDropEventArgs e)
		{
			if (Drop != null)
				Drop(sender, e);
		}

		protected void raise_ItemDrag(object sender, IWorkspaceForm.DragDropEventArgs e)
		{
			if (ItemDrag != null)
				ItemDrag(sender, e);
		}

		#endregion

		#region Generics
		/// <summary>
		/// Bind the control to a new WorkSpaceForm
		/// </summary>
		/// <param name="frm">A new WorkSpaceForm</param>
		/// <returns>The control </returns>
		public virtual System.Windows.Forms.Control BindToWorkspaceForm(IWorkspaceForm frm)
		{
			// The form is kept so that Unbind can later detach from the same form.
			Explorer=frm;

			// initialize database event handlers
			this.ItemAddedHandler = new IWorkspaceForm.ItemEventHandler(this.DBExplorer_ItemAdded);
			this.ItemChangedHandler = new IWorkspaceForm.ItemEventHandler(this.DBExplorer_ItemChanged);
			this.ItemDeletedHandler = new IWorkspaceForm.ItemEventHandler(this.DBExplorer_ItemDeleted);
			this.ItemUnDeletedHandler = new IWorkspaceForm.ItemEventHandler(this.DBExplorer_ItemUnDeleted);
			this.RootItemChangedHandler = new IWorkspaceForm.DisplayEventHandler(this.DBExplorer_RootItemChanged);
			// bind workspace events
			frm.ItemAdded += this.ItemAddedHandler;
			// The handler delegates are held in fields so the instances subscribed here are the
			// ones Unbind removes. Whatever thread raises these events, the handlers pass the work
			// on to myControl's thread.
			frm.ItemChanged += this.ItemChangedHandler;
			frm.ItemDeleted += this.ItemDeletedHandler;
			frm.ItemUnDeleted += this.ItemUnDeletedHandler;
			frm.RootItemChanged += this.RootItemChangedHandler;

			// Returns the display control so the caller can place it. Binding itself does not add
			// the control to any parent.
			return myControl;
		}
		#endregion

        /// <summary>
        /// unbinds the control from a workspace
        /// </summary>
        private void Unbind()
        {
            // Explorer stays null until BindToWorkspaceForm runs, so unbinding a tree that was
            // never bound does nothing.
            if(this.Explorer!=null)
            {
                        this.Explorer.ItemAdded -= ItemAddedHandler;
                        this.Explorer.ItemChanged -= ItemChangedHandler;
                        this.Explorer.ItemDeleted -= ItemDeletedHandler;
                        this.Explorer.ItemUnDeleted -= ItemUnDeletedHandler;
                        this.Explorer.RootItemChanged -= RootItemChangedHandler;
            }
        }

        #region for IDispose
        /// <summary>
        /// Must release all resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path detaches from the workspace. With disposing set to
            // false nothing is done, so no other managed object is touched on that path.
            if (disposing)
            {
                this.Unbind();
            }
        }
        /// <summary>
        /// Release all resources. Same as calling Dispose(true);
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that finalization is not needed for this object, since
            // Dispose(true) has already done the cleanup.
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
