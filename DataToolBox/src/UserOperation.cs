/*
 * Records a sequence of XML node change events as one named operation that can be undone or
 * replayed. AddTransaction appends each XmlNodeChangedEventArgs to a growing array and, for
 * removals, stores the node's next sibling in a table keyed by that args object. Undo walks the
 * array from last to first and applies each inverse, using that table to put removed child nodes
 * back in place. Redo re-applies the array from first to last. Touches reports whether any
 * recorded node belongs to a given document.
 */
namespace DataToolBox {

  using System;
  using System.Xml;

  public class UserOperation {

    /// <summary>
    /// Null until the first AddTransaction, so every reader checks for null before using Length.
    /// </summary>
    XmlNodeChangedEventArgs[]
      Transactions;

    /// <summary>
    /// Maps each Remove transaction to the sibling that followed its node when it was recorded;
    /// Undo passes it to InsertBefore as the reference node.
    /// </summary>
    System.Collections.Hashtable
      NextSiblings;

    string
      myName;

    /// <summary>
    /// Returns the first index at or after StartIndex whose transaction names deletedNode neither
    /// as its node nor as its old or new parent. An Insert inside that run recurses with the
    /// inserted node, so its subtree's changes are skipped too. For example, Insert A into
    /// deletedNode at 0, a Change on A at 1 and an unrelated change at 2: the recursion for A stops
    /// at 2, and so does the outer loop.
    /// </summary>
    int SkipTransactions(XmlNode deletedNode, int StartIndex) {

      int
        index;
      XmlNodeChangedEventArgs
        Transaction = null;

      index = StartIndex;

      while (index < Transactions.Length) {
        Transaction = Transactions[index];
        if (Transaction.Node != deletedNode &&
            Transaction.OldParent != deletedNode &&
            Transaction.NewParent != deletedNode) {
          break;
        }
        if (Transaction.Action == XmlNodeChangedAction.Insert) {
          index = SkipTransactions(Transaction.Node, index + 1);
        }
        else {
          index = index + 1;
        }
      }
      return index;
    }

    public string Name {
      get {
        return myName;
      }
    }

    /// <summary>
    /// Zero before any transaction has been added.
    /// </summary>
    public int NumberOfTransactions {
      get {
        if (Transactions == null) {
          return 0;
        }
        else {
          return Transactions.Length;
        }
      }
    }

    public UserOperation(string Name) {
      myName = Name;
      Transactions = null;
      NextSiblings = new System.Collections.Hashtable();
    }

    public void Redo() {

      XmlNodeChangedEventArgs
        Transaction = null;

      if (Transactions == null || Transactions.Length == 0) {
        return;
      }

      for (int index = 0; index < Transactions.Length; index++) {
        Transaction = Transactions[index];
        switch (Transaction.Action) {
          case XmlNodeChangedAction.Insert: {
            // Attributes live in the Attributes collection rather than the child list, so they are
            // appended there. Other nodes are added as the new parent's last child.
            if (Transaction.Node.NodeType == XmlNodeType.Attribute) {
              Transaction.NewParent.
                Attributes.Append(
                  (XmlAttribute)Transaction.Node);
            }
            else {
              Transaction.NewParent.AppendChild(Transaction.Node);
            }
            break;
          }
          case XmlNodeChangedAction.Remove: {
            if (Transaction.Node.NodeType == XmlNodeType.Attribute) {
              Transaction.OldParent.
                Attributes.Remove(
                (XmlAttribute)Transaction.Node);
            }
            else {
              Transaction.OldParent.RemoveChild(Transaction.Node);
            }
            break;
          }
          case XmlNodeChangedAction.Change: {
            Transaction.Node.Value = Transaction.NewValue;
            break;
          }
        }
      }
    }

    public void Undo() {
      XmlNodeChangedEventArgs
        Transaction = null;
      int
        index;

      if (Transactions == null || Transactions.Length == 0) {
        return;
      }

      // Inverses run newest first, so each one sees the tree as it was right after its own
      // transaction.
      index = Transactions.Length - 1;
      while (index >= 0) {
        Transaction = Transactions[index];
        switch (Transaction.Action) {
          case XmlNodeChangedAction.Insert: {
            if (Transaction.Node.NodeType == XmlNodeType.Attribute) {
              Transaction.NewParent.
                Attributes.Remove(
                (XmlAttribute)Transaction.Node);
            }
            else {
              Transaction.NewParent.RemoveChild(Transaction.Node);
            }
            index = index - 1;
            break;
          }
          case XmlNodeChangedAction.Remove: {
            if (Transaction.Node.NodeType == XmlNodeType.Attribute) {
              Transaction.OldParent.
                Attributes.Append(
                (XmlAttribute)Transaction.Node);
            }
            else {
              // When the stored sibling is null, InsertBefore appends the node as the last child.
              Transaction.OldParent.InsertBefore(Transaction.Node, (XmlNode)NextSiblings[Transaction]);
            }
            index = index - 1;
            break;
          }
          case XmlNodeChangedAction.Change: {
            Transaction.Node.Value = Transaction.OldValue;
            index = index - 1;
            break;
          }
        }
      }
    }

    public bool Touches(XmlDocument Data) {
      if (Transactions != null) {
        foreach (XmlNodeChangedEventArgs Transaction in Transactions) {
          // Compares document references, so one recorded node owned by Data is enough to return
          // true.
          if (Transaction.Node.OwnerDocument == Data) {
            return true;
          }
        }
      }
      return false;
    }

    public void AddTransaction(XmlNodeChangedEventArgs t) {

      XmlNodeChangedEventArgs[]
        NewList = null;
      int
        index;

      // a removed node goes back before the sibling it had
      if (t.Action == XmlNodeChangedAction.Remove) {
        NextSiblings[t] = t.Node.NextSibling;
      }
      // The first transaction creates a one-element array. Later ones grow it by one with
      // Array.Resize, which keeps the recording order that Undo and Redo depend on.
      if (Transactions == null) {
        NewList = new XmlNodeChangedEventArgs[1];
        NewList[0] = t;
        Transactions = NewList;
      }
      else {
        index = Transactions.Length;
        Array.Resize<XmlNodeChangedEventArgs>(ref Transactions, index + 1);
        Transactions[index] = t;
      }
    }
  }
}
