/*
 * Records edits made to bound XML documents and later replays them against the data manager's
 * models, subject to permission checks. BindToItems registers each owning document once and routes
 * its insert, remove and change events to NodeHandler, which queues them per document. Commit
 * walks every queue in order and sends each event to Insert, Remove or Change, then empties the
 * queue. Each handler resolves the affected item by its "ID" attribute through Manager, checks
 * AuthorizedTransactions and the IsAccessGranted callback, logs a TransactionInfo and then applies
 * the edit to that item's model.
 */
using System;
using System.Collections;
using System.Xml;

using ToolInterfaces;
using LogManager;

namespace DataToolBox {
	public class TransactionManager {
		public delegate bool AccessRightsHandler(string action, string param);
		public delegate void CommitProgressHandler(int nbTransactionDone);
		public delegate void ErrorHandler(TransactionErrorArgs e);

		public event ErrorHandler ErrorOccured;
		public event AccessRightsHandler IsAccessGranted;
		public event CommitProgressHandler CommitedOneTransaction;

		public Hashtable						Documents;
		public IDataManager	Manager;
		public TransactionTypes	AuthorizedTransactions;
		public DataPacket		OriginalData;
		public ArrayList		TransactionsInfoList;

		/// <summary>
		/// Counts events still queued across all documents; Commit empties each queue, so this
		/// drops to zero after a commit.
		/// </summary>
		public uint NumberOfTransactions {
			get {
				uint	num = 0;
				IEnumerator	en = Documents.Values.GetEnumerator();
				DocumentTransactions	docTrans = null;
			  
				while (en.MoveNext()) {
					docTrans = ((DocumentTransactions) en.Current);
					num += (uint) docTrans.List.Length;
				}

				return num;
			}
		}

		public TransactionManager(IDataManager GMan) {
			Manager	= GMan;
			Documents = new Hashtable();
			TransactionsInfoList = new ArrayList();
		}

		protected void raise_ErrorOccured(TransactionErrorArgs e) {
			ErrorHandler handler = ErrorOccured;
			if (handler != null) {
				handler(e);
			}
		}

		/// <summary>
		/// With no subscriber this returns false, so every rights check in Insert, Remove and
		/// Change fails. With several subscribers, the last handler's return value decides.
		/// </summary>
		protected bool raise_IsAccessGranted(string action, string param) {
			AccessRightsHandler handler = IsAccessGranted;
			if (handler != null) {
				return handler(action, param);
			}
			return false;
		}

		protected void raise_CommitedOneTransaction(int nbTransactionDone) {
			CommitProgressHandler handler = CommitedOneTransaction;
			if (handler != null) {
				handler(nbTransactionDone);
			}
		}

		/// <summary>
		/// Documents is keyed by XmlDocument, so items sharing a document share one queue and the
		/// three handlers are attached only once, even if this is called again with the same
		/// packet.
		/// </summary>
		public void BindToItems(DataPacket packet) {
			XmlDocument	xmlDoc = null;
			
			foreach (XmlNode node in packet.Items) {
				xmlDoc = node.OwnerDocument;
				if (!Documents.ContainsKey(xmlDoc)) {
					Documents.Add(xmlDoc, new DocumentTransactions(xmlDoc));
					xmlDoc.NodeChanged  += new XmlNodeChangedEventHandler(NodeHandler);
					xmlDoc.NodeInserted += new XmlNodeChangedEventHandler(NodeHandler);
					xmlDoc.NodeRemoved  += new XmlNodeChangedEventHandler(NodeHandler);
				}
			}
		}

		/// <summary>
		/// The events fire after the document has changed, so the queued args already carry the new
		/// parent, value and owner state. The lookup relies on the document having been registered
		/// by BindToItems.
		/// </summary>
		private void NodeHandler(object sender, XmlNodeChangedEventArgs e) {
			DocumentTransactions	docTrans = null;
			XmlDocument	xmlDoc = null;
			
			xmlDoc		= e.Node.OwnerDocument;
			docTrans	= (DocumentTransactions) Documents[xmlDoc];
			docTrans.AddTransaction(e);
		}

		/// <summary>
		/// Failed checks inside Insert, Remove and Change only raise ErrorOccured and skip that
		/// event, so a commit never stops partway.
		/// </summary>
		public void Commit() {
			int		cpt = 0;

			// cpt runs across all documents, not per document: two events in one document and
			// three in another report 1 through 5. Events with an unhandled action are still
			// counted.
			foreach (DocumentTransactions docTrans in Documents.Values) {
				XmlNodeChangedEventArgs[] list;
		  
				list = docTrans.List;
				for(int i = 0; i < list.Length; i++){
					XmlNodeChangedEventArgs nodeArg = list[i];
					switch ( nodeArg.Action ){
						case XmlNodeChangedAction.Insert:
							Insert(nodeArg);
							break;
							
						case XmlNodeChangedAction.Remove:
							Remove(nodeArg);
							break;
						
						case XmlNodeChangedAction.Change:
							Change(nodeArg);
							break;
						
						default:
							break;
					}
					
					cpt++;
					raise_CommitedOneTransaction(cpt);
				}
				// Truncating the queue stops the same events from being replayed by a later
				// Commit.
				Array.Resize(ref docTrans.List, 0);
			}
		}

		private void Insert(XmlNodeChangedEventArgs e) {
			XmlNode		ChangedParentNode = null;
			XmlAttribute	ChangedAttribute = null;
			string		nodeID = "";
			TransactionInfo	info = null;
			DataManager Model = null;

			// For an inserted attribute, the affected item is its owner element. For an inserted
			// element, it is the new parent.
			if (e.Node.NodeType == XmlNodeType.Attribute) {
				ChangedAttribute	= (XmlAttribute) e.Node;
				ChangedParentNode	= ChangedAttribute.OwnerElement;
				
				if ((ChangedParentNode != null) && (ChangedParentNode.Attributes["ID"] != null)) {
					nodeID = ChangedParentNode.Attributes["ID"].Value;

					// CheckRights
					ChangedParentNode = Manager.GetNodeById(nodeID);
					
					if (ChangedParentNode != null) {
						Model = (DataManager)Manager.GetModel(ChangedParentNode);
					}
					else {
						return;
					}
					
					// The transaction-type flag is checked before the access callback. Either
					// failure reports an error and leaves the model unchanged.
					if ((this.AuthorizedTransactions & (TransactionTypes.EditModel)) == 0) {
						raise_ErrorOccured(new TransactionErrorArgs("Attempt to add a new attribute ('" + ChangedAttribute.Name + "') to the following item :" + DataManager.GetFullPath(ChangedParentNode) + "(" + nodeID + ")"));
						return;
					}
					if (!raise_IsAccessGranted("EDITMODEL", Model.Name)) {
						raise_ErrorOccured(new TransactionErrorArgs("User is not authorized to change the attributes of an item of database " + Model.Name));
						return;
					}

					// The log entry is added only after both checks pass, and before the model is
					// changed.
					info = new TransactionInfo();
					info.Type      = "Add attribute";
					info.NodeID    = nodeID;
					info.NodeName  = ChangedAttribute.Name;
					info.NodePath  = DataManager.GetFullPath(ChangedParentNode);
					info.NewValue  = ChangedAttribute.Value;
					info.OldValue  = "";
					TransactionsInfoList.Add(info);

					// The attribute comes from another document, so it must be imported before it
					// can be appended. For attributes, ImportNode copies the value regardless of
					// the deep flag.
					ChangedAttribute = (XmlAttribute) Model.DB.Data.ImportNode(ChangedAttribute, false);
					ChangedParentNode.Attributes.Append(ChangedAttribute);
				}
			}
			else if (e.Node.NodeType == XmlNodeType.Element) {
				// The ID and path come from the parent that received the element, while the rights
				// check uses the new element's name.
				ChangedParentNode = e.NewParent;
				
				if ((ChangedParentNode != null) && (ChangedParentNode.Attributes["ID"] != null)) {
					nodeID = ChangedParentNode.Attributes["ID"].Value;

					// CheckRights
					ChangedParentNode = Manager.GetNodeById(nodeID);
					
					if (ChangedParentNode != null) {
						Model = (DataManager)Manager.GetModel(ChangedParentNode);
					}
					else {
						return;
					}
					
					if ((this.AuthorizedTransactions & (TransactionTypes.AddItem)) == 0) {
						raise_ErrorOccured(new TransactionErrorArgs("Attempt to add a new item ('" + e.Node.Name + "') to the following item :" + DataManager.GetFullPath(ChangedParentNode) + "(" + nodeID + ")"));
						return;
					}
					if (!raise_IsAccessGranted("ADD", e.Node.Name)) {
						raise_ErrorOccured(new TransactionErrorArgs("User is not authorized to create '" + e.Node.Name + "' items"));
						return;
					}

					info = new TransactionInfo();
					info.Type      = "Add item";
					info.NodeID    = nodeID;
					info.NodeName  = e.Node.Name;
					info.NodePath  = DataManager.GetFullPath(ChangedParentNode);
					info.NewValue  = "";
					info.OldValue  = "";
					TransactionsInfoList.Add(info);

					// The model receives the resolved parent and the element as it appears in the
					// edited document.
					Model.ImportItem(ChangedParentNode, e.Node);
				}
			}
		}

		private void Remove(XmlNodeChangedEventArgs e) {
			XmlNode		ChangedNode = null;
			XmlAttribute	ChangedAttribute = null;
			string		nodeID = "";
			TransactionInfo	info = null;
			DataManager Model = null;

			if (e.Node.NodeType == XmlNodeType.Attribute) {
				ChangedAttribute	= (XmlAttribute) e.Node;
				// OldParent is used because the attribute is already detached when the event
				// fires, so its owner element is no longer available.
				ChangedNode		= e.OldParent;
				
				if ((ChangedNode != null) && (ChangedNode.Attributes["ID"] != null)) {
					nodeID = ChangedNode.Attributes["ID"].Value;

					// CheckRights
					ChangedNode = Manager.GetNodeById(nodeID);
					
					if (ChangedNode != null) {
						Model = (DataManager)Manager.GetModel(ChangedNode);
					}
					else {
						return;
					}
					
					if ((this.AuthorizedTransactions & (TransactionTypes.EditModel)) == 0) {
						raise_ErrorOccured(new TransactionErrorArgs("Attempt to remove an attribute ('" + ChangedAttribute.Name + "') from the following item :" + DataManager.GetFullPath(ChangedNode) + "(" + nodeID + ")"));
						return;
					}
					if (!raise_IsAccessGranted("EDITMODEL", Model.Name)) {
						raise_ErrorOccured(new TransactionErrorArgs("User is not authorized to change the attributes of an item of database " + Model.Name));
						return;
					}

					info = new TransactionInfo();
					info.Type      = "Remove attribute";
					info.NodeID    = nodeID;
					info.NodeName  = ChangedAttribute.Name;
					info.NodePath  = DataManager.GetFullPath(ChangedNode);
					info.NewValue  = "";
					info.OldValue  = ChangedAttribute.Value;
					TransactionsInfoList.Add(info);

					// The attribute is removed by name from the resolved node, because the event's
					// attribute object belongs to the other document.
					ChangedNode.Attributes.Remove(ChangedNode.Attributes[ChangedAttribute.Name]);
				}
			}
			else if (e.Node.NodeType == XmlNodeType.Element) {
				// A removed element carries its own ID, so the element itself is resolved, and its
				// name is what DELETE rights are checked against.
				ChangedNode		= e.Node;
				
				if ((ChangedNode != null) && (ChangedNode.Attributes["ID"] != null)) {
					nodeID = ChangedNode.Attributes["ID"].Value;

					// CheckRights
					ChangedNode = Manager.GetNodeById(nodeID);
					
					if (ChangedNode != null) {
						Model = (DataManager)Manager.GetModel(ChangedNode);
					}
					else {
						return;
					}
					
					if ((this.AuthorizedTransactions & (TransactionTypes.RemoveItem)) == 0) {
						raise_ErrorOccured(new TransactionErrorArgs("Attempt to remove the following item :" + DataManager.GetFullPath(ChangedNode) + "(" + nodeID + ")"));
						return;
					}
					if (!raise_IsAccessGranted("DELETE", ChangedNode.Name)) {
						raise_ErrorOccured(new TransactionErrorArgs("User is not authorized to delete '" + ChangedNode.Name + "' items"));
						return;
					}

					info = new TransactionInfo();
					info.Type      = "Delete item";
					info.NodeID    = nodeID;
					info.NodeName  = e.Node.Name;
					info.NodePath  = DataManager.GetFullPath(ChangedNode);
					info.NewValue  = "";
					info.OldValue  = "";
					TransactionsInfoList.Add(info);

					Model.DeleteItem(ChangedNode);
				}
			}
		}

		private void Change(XmlNodeChangedEventArgs e) {
			XmlNode		ChangedNode = null, old;
			XmlAttribute	ChangedAttribute = null;
			string		nodeID = "";
			TransactionInfo	info = null;
			DataManager Model = null;

			// Only a text change whose parent is an attribute, meaning an attribute value edit, is
			// handled. Any other change event is counted by Commit but otherwise ignored.
			if (e.Node.NodeType == XmlNodeType.Text && e.NewParent is XmlAttribute) {
				ChangedAttribute	= (XmlAttribute) e.NewParent;
				ChangedNode		= ChangedAttribute.OwnerElement;
				
				if ((ChangedNode != null) && (ChangedNode.Attributes["ID"] != null)) {
					nodeID = ChangedNode.Attributes["ID"].Value;

					// CheckRights
					ChangedNode = Manager.GetNodeById(nodeID);
					
					if (ChangedNode != null) {
						Model = (DataManager)Manager.GetModel(ChangedNode);
					}
					else {
						// Unlike Insert and Remove, an unknown ID here is reported as an error
						// instead of being skipped silently.
						raise_ErrorOccured(new TransactionErrorArgs("A transaction has been performed on an item that does not exist in the database."));
						return;
					}
					
					if ((this.AuthorizedTransactions & (TransactionTypes.EditAttributes)) == 0) {
						raise_ErrorOccured(new TransactionErrorArgs("Attempt to edit attribute ('" + ChangedAttribute.Name + "') of the following item :" + DataManager.GetFullPath(ChangedNode) + "(" + nodeID + ")"));
						return;
					}
					if (!raise_IsAccessGranted("EDIT", ChangedNode.Name)) {
						raise_ErrorOccured(new TransactionErrorArgs("User is not authorized to edit the attributes values of items '" + ChangedNode.Name + "'"));
						return;
					}

					info = new TransactionInfo();
					info.Type      = "Edit attribute value";
					info.NodeID    = nodeID;
					info.NodeName  = ChangedAttribute.Name;
					info.NodePath  = DataManager.GetFullPath(ChangedNode);
					info.NewValue  = e.NewValue;
					info.OldValue  = e.OldValue;
					TransactionsInfoList.Add(info);

					// The deep clone keeps the item's state from before the new value is written,
					// so EditItem receives both the old and the new version.
					old = ChangedNode.Clone();
					ChangedNode.Attributes[ChangedAttribute.Name].Value = e.NewValue;
					
					Model.EditItem(ChangedNode, old);
				}
			}
		}
	}
}
