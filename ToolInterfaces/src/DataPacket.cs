using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ToolInterfaces
{
    /// <summary>
    /// The simplest implementation of a data packet. 
    /// </summary>
    /// <remarks>
    /// <para>The data packet must always be associated with a data manager to correctly perform operations on the data. 
    /// It is suggested to not provide any implementation of the databoject t the data packet, but to rely upon the
    /// data model that the packet is referring to the retrieve meaningful information. </para>
    /// </remarks>
    [Serializable]
    public class DataPacket : ICloneable, IDataManager, IBaselineManager
    {

        /// <summary>
        /// The baseline in which the packet has been created. This is usefull to retrieve information over a baseline change
        /// </summary>
        [NonSerialized] private IBaseline initBaseline;

        /// <summary>
        /// The current baseline associated with the packet. This baseline can change if the user decide to change the baseline
        /// </summary>
        [NonSerialized] private IBaseline myCurrentBaseline;

        /// <summary>
        /// The items associated with the packet
        /// </summary>
        [NonSerialized] private ArrayList initItems;

        /// <summary>
        /// Reference to the parent data manager
        /// </summary>
        [NonSerialized] private IDataManager myManager;

        /// <summary>
        /// Reference to the local document used to hold the items
        /// </summary>
        /// <remarks>
        /// We need the XmlDocument because we need to serialize the items in this document. Serializing directly the XmlNodes
        /// will wrap the serialized data in a decoration block of the form <Ref Block> SerializedData </Ref Block>
        /// </remarks>
        [NonSerialized] private XmlDocument myDoc;

        /// <summary>
        /// The path to the originating project
        /// </summary>
        /// <remarks>
        /// This is used in the serializaiton mechanism to correctly bind a packet with it's associated project after serialization
        /// </remarks>
        private string myProjectPath;

        /// <summary>
        /// Holds teh singed XmlNodes
        /// </summary>
        [NonSerialized] public ArrayList Items;

        /// <summary>
        /// Serializes the XmlNodes into a form suitable for manipulation
        /// </summary>
        public ArrayList StrItems;

        /// <summary>
        /// Builds an XPath string literal for the given value, whatever quotes it contains
        /// </summary>
        /// <param name="value">The value to quote</param>
        /// <returns>An XPath expression evaluating to the value</returns>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Returns true if the node is located below Parent in the xml tree
        /// </summary>
        /// <param name="Parent">The parentnode for which we execute the check</param>
        /// <param name="Item">The node under study. If Parent is located in the child arbore of this node, this routine will return True</param>
        /// <returns>True if node, item is located bene</returns>
        private bool HasDescendant(System.Xml.XmlNode Parent, System.Xml.XmlNode Item)
        {

            //Iterate over the list of child
            foreach (XmlNode Child in Parent.ChildNodes)
            {

                //If the child is the item points we have found the item!
                if (Child == Item)
                {
                    return true;
                }

                //The child has subnodes and the item is one of them!
                if (Child.HasChildNodes && this.HasDescendant(Child, Item))
                {
                    return true;
                }
            }

            //We have not found a match in this 
            return false;
        }



        /// <summary>
        /// Initializes the data packet
        /// </summary>
        /// <param name="Source">The data manager that is creating the packet</param>
        /// <param name="Nodes">The Xml nodes that are selected and make up the payload of the datapacket</param>
        /// <param name="BL">The baseline in which the data is created</param>
        /// <remarks>
        /// <param><para>The data packet is initialized in the following way:</para>
        /// <list type="number">
        ///      <item><para>The input nodes are added to a new document under the field Items of this class. If the field Nodes is nul
        ///        then the original class is left unchanged</para></item>
        ///     <item><para>The field initBaseline is then set to the current baseline in which this data packet is created. This is important
        ///       for data retreival from the original data baseline.</para></item>
        ///     <item><para>The field myCurrentBaseline is set to BL which represents the current baseline returned by the Baseline field</para></item>
        /// </list></param>
        /// </remarks>
        private void Init(IDataManager Source, ArrayList Nodes, IBaseline BL)
        {

            //Create the new document in which the new elements are added
            myDoc = new XmlDocument();

            //Set the source
            myManager = Source;
            myProjectPath = Source.ProjectPath;

            if (Nodes != null)
            {

                //The Items field of this packet holds a subset of the nodes passed to us
                this.Items = new ArrayList();
                foreach (XmlNode n in Nodes)
                {
                    //Import them into the doc
                    this.Items.Add(myDoc.ImportNode(n,true));
                }

            }
            else
            {
                this.Items = null;
            }

            //In the items we store a given baseline that must be preserved even afterwards
            this.initItems = Items;
            this.initBaseline = BL;
            this.myCurrentBaseline = BL;
        }

        /// <summary>
        /// Returns the current Baseline for this dataManager
        /// </summary>
        public virtual IBaseline Baseline
        {

            get
            {
                return this.myCurrentBaseline;
            }
        }
        /// <summary>
        /// Returns the path to the project in which this packet is created
        /// </summary>
        public virtual string ProjectPath
        {

            get
            {
                return this.myProjectPath;
            }
        }

        /// <summary>
        /// Returns the models of the dataManager in which the packet resides
        /// </summary>
        public virtual IDataModel[] Models
        {

            get
            {
                return myManager.Models;
            }
        }
        /// <summary>
        /// Returns the renderers of the dataManager in which the packet resides
        /// </summary>
        public virtual Hashtable Renderers
        {
            get { return myManager.Renderers; }
        }

        /// <summary>
        /// Returns a reference to the Manager that created this packet
        /// </summary>
        public IDataManager Manager
        {
            get
            {
                return myManager;
            }
        }

        /// <summary>
        /// The basic CTOR of the class
        /// </summary>
        /// <param name="Source">The source manager creating this packet</param>
        /// <param name="Nodes">The payload packaged under this element</param>
        /// <param name="BL">The baseline in which the data is created</param>
        public DataPacket(IDataManager Source, ArrayList Nodes, IBaseline BL)
        {

            this.Init(Source, Nodes, BL);
        }

        /// <summary>
        /// The basic CTOR of the class
        /// </summary>
        /// <param name="Source">The source manager creating this packet</param>
        /// <param name="Nodes">The payload packaged under this element</param>
        /// <remarks>
        /// In this CTOR the baseline is not specified and therefore set to null
        /// </remarks>
        public DataPacket(IDataManager Source, ArrayList Nodes)
        {

            this.Init(Source, Nodes, null);
        }

        /// <summary>
        /// The basic CTOR of the class
        /// </summary>
        public DataPacket()
        {
        }

        /// <summary>
        /// Resolves an xml link by calling the ResolveDataLink of the project on the given xml link
        /// </summary>
        /// <param name="Link">The link to resolve</param>
        /// <returns>The Xml node corresponding to the link</returns>
        public virtual XmlNode ResolveDataLink(XmlNode Link)
        {

            return this.myManager.ResolveDataLink(Link);
        }

        /// <summary>
        /// Returns the xmlnode correspondign to the xmlnode id, in the packet
        /// </summary>
        /// <param name="NodeID">The nodeId of the requested node</param>
        /// <returns>The Xmlnode correspondent to nodeId</returns>
        public virtual XmlNode GetNodeById(string NodeID)
        {

            //The returned node
            XmlNode TheNode = null;

            //The index over the arraylist
            int index;

            //The used node
            XmlNode tmp=null;

            index = 0;

            if (Items != null && Items.Count > 0)
            {
                while (TheNode == null && index < Items.Count)
                {

                    tmp = (XmlNode)Items[index++];

                    //Is this the root node?
                    if (tmp.Attributes["ID"].Value == NodeID)
                    {
                        TheNode = tmp;
                    }
                    else
                    {
                        //Find the node
                        TheNode = tmp.SelectSingleNode("//*[@ID=" + XPathLiteral(NodeID) + "]");
                    }
                }

                //Return the node
                return TheNode;
            }
            else
            {
                return null;
            }
            

        }


        /// <summary>
        /// Performs the query on the node identified by the root node and returns an arraylist with the results
        /// </summary>
        /// <param name="root">The Xml node in which the query is performed</param>
        /// <param name="XQuery">The query to perform</param>
        /// <returns>An ArrayList with the result. If the set is empty, the arraylist returns null</returns>
        public virtual ArrayList PerformSearch(XmlNode root, string XQuery)
        {

            //The resulting arraylist
            ArrayList Results;

            //The N-list of nodes returned by the select operation
            XmlNodeList TmpNodes;

            Results = null;



            //Select for each of the child nodes of item, or under root only when given
            foreach (XmlNode item in (root != null ? new ArrayList { root } : Items ?? new ArrayList()))
            {

                //Perform the search on this node
                TmpNodes = item.SelectNodes(XQuery);

                //Add each of the nodes returned by the query operation into the arraylist
                foreach (XmlNode res in TmpNodes)
                {

                    //Add te node to the set
                    if (Results == null)
                    {
                        Results = new ArrayList();

                    }

                    Results.Add(res);

                }

            }


            
            //Return the list
            return Results;


        }




        /// <summary>
        /// Returns the model associated with a node 
        /// </summary>
        /// <param name="modelname">The name of the model. This is the same as the name of the root node in xml</param>
        /// <returns>The data model for the given node</returns>
        public virtual IDataModel GetModel(string modelname)
        {

            return this.myManager.GetModel(modelname);
        }

        /// <summary>
        /// Returns the datamodel ofrthe inpt xml node
        /// </summary>
        /// <param name="itm">The xml node for whihc we want the model</param>
        /// <returns>The model for the given itm node</returns>
        /// <remarks>Additional processing could be necessary to correctly determine the model from a given node</remarks>
        public virtual IDataModel GetModel(XmlNode itm)
        {
            return myManager.GetModel(itm);
        }

        /// <summary>
        /// Creates a link on this packet between the parent node and the target
        /// </summary>
        /// <param name="Parent">The node for which we want to create the link</param>
        /// <param name="Target">The target of the link</param>
        /// <returns>The created link</returns>
        /// <remarks>The operation creates the link only if the parent node is within the boundaries of the nodes of this packet</remarks>
        public virtual XmlNode CreateLink(XmlNode Parent, XmlNode Target)
        {

            XmlNode MyNode = null;
            IEnumerator Iter = null;
            bool FoundCompNode;
            XmlNode InsertNode;
            
            //Setup an iterator to see if the node is contained in this packet
            FoundCompNode = false;
            Iter = (Items ?? new ArrayList()).GetEnumerator();
            while (Iter.MoveNext())
            {
                InsertNode = (XmlNode)Iter.Current;
                if (InsertNode==Parent)
                {
                    FoundCompNode = true;
                    break;
                }
                //Look into the subtree to see if the element is there
                if (HasDescendant(InsertNode, Parent))
                {
                    FoundCompNode = true;
                    break;
                }
                

            }

            //Perform the link operation
            if (FoundCompNode)
            {
                //Call the base manager to link this item
                MyNode = myManager.CreateLink(Parent, Target);

            }                        
            else
            {
                MyNode = null;
            }

            return MyNode;


        }

        /// <summary>
        /// Creates an item below the Parent node
        /// </summary>
        /// <remarks>
        /// If the Parent node is not part of the nodes of this document we cannot create an item
        /// </remarks>
        public virtual XmlNode CreateItem(XmlNode Parent, string NodeName)
        {

            XmlNode NewNode;
            IDataModel TheModel;
            int index;
            bool FoundCompNode;
            XmlDocument MyDoc;
            XmlNode CompNode;
            IEnumerator Iter = null;
            IDataModel[] MyModels;
            IDataModel CurrentModel;

            MyDoc = null;
            NewNode = null;
            TheModel = null;
            MyModels = null;
            CurrentModel = null;

            //test if the parent node is contained in the git of this packet
            FoundCompNode = false;
            if (Parent != null && Items != null && Items.Count > 0)
            {
                Iter = Items.GetEnumerator();
                while (Iter.MoveNext())
                {
                    CompNode = (XmlNode)Iter.Current;
                    if (CompNode == Parent)
                    {
                        FoundCompNode = true;
                        break;
                    }
                    //Look into the subtree to see if the element is there
                    if (HasDescendant(CompNode, Parent))
                    {
                        FoundCompNode = true;
                        break;
                    }

                }
            }
            else if (Parent == null)
            {
                FoundCompNode = true;
            }

            if (FoundCompNode == true)
            {

                if (Parent != null)
                {
                    MyDoc = Parent.OwnerDocument;
                }
                else
                {
                    
                    MyDoc = new XmlDocument();
                }

                NewNode = MyDoc.CreateElement(NodeName);

                //Get the model of the parent
                TheModel = null;
                if (Parent != null)
                {
                    //Get the model of the parent
                    TheModel = this.myManager.GetModel(Parent);
                }
                else
                {
                //Contruct a node referring to a model if this model is present among the ones managed by the manager
                index = 0;
                MyModels = Models;
                while (index < MyModels.Length)
                {

                    CurrentModel = MyModels[index++];
                    if (CurrentModel.GetModelByName(NodeName) != null)
                    {
                        TheModel = CurrentModel;
                        break;
                    }

                }
                }

                if (TheModel != null)
                {

                    TheModel.SyncItemWithModel(NewNode);

                    //Set the node id
                    NewNode.Attributes["ID"].Value = "0," + TheModel.ModelName;

                    //Append the node to the node
                    if (Parent != null)
                    {
                        Parent.AppendChild(NewNode);
                    }
                    else
                    {

                        //Set the node to the document of the Doc
                        MyDoc.AppendChild(NewNode);                        
                        if (this.Items == null)
                        {
                            this.Items = new ArrayList();
                        }
                        this.Items.Add(NewNode);
                    }

                    return NewNode;
                }
            }

            return null;

        }

        public virtual void EditItem(XmlNode NewItem, XmlNode OldItem)
        {
        }


        /// <summary>
        /// Switches the items in the packet to a given baseline
        /// </summary>
        /// <param name="BaselineName">The nam eof the baseline to which the data contained per item should be switched</param>
        public virtual bool SwitchToBaseline(string BaselineName)
        {

            XmlNode tmpNode;
            bool retVal;
            IEnumerator Iter = null;
            XmlNode nd;
            XmlDocument doc;
            string locPath;
            DirectoryInfo ParentDir = null;
            IDataModel tmpModel = null;

            locPath = null;
            tmpNode = null;
            doc = null;
            nd = null;

            if (initBaseline == null)
            {
                //A packet created with no baseline has none to switch from
                retVal = false;
            }
            else if (BaselineName == this.Baseline.Name)
            {
                //Texpect to use the standard init items
                retVal = true;
            }
            else if (BaselineName == initBaseline.Name)
            {

                retVal = this.SwitchToCurrentBaseline();

            }
            else
            {
            //Set the proper baseline
            ParentDir = System.IO.Directory.GetParent(myManager.ProjectPath);
            locPath = ParentDir.FullName + "\\" + BaselineName;
            
            
            //Look for the directory that is representing the file
            if (System.IO.Directory.Exists(locPath) && this.initItems != null)
            {

                myCurrentBaseline = initBaseline.GetBaseline(this.myManager, BaselineName);

                Items = new ArrayList();
                Iter = initItems.GetEnumerator();
                while (Iter.MoveNext())
                {

                    tmpNode = (XmlNode)Iter.Current;


                    if (tmpNode.Attributes != null && tmpNode.Attributes["ID"]!=null)
                    {

                        //Construct the XMl path to read back in
                        try
                        {


                            doc = new XmlDocument();
                            tmpModel  = myManager.GetModel(tmpNode);
                            doc.Load(locPath + "\\" + tmpModel.ModelName + "DB.XML");
                            
                            nd = doc.DocumentElement.SelectSingleNode("//*[@ID=" + XPathLiteral(tmpNode.Attributes["ID"].Value) + "]");
                            
                            if (nd != null)
                            {
                                Items.Add(myDoc.ImportNode(nd,true));
                            }


                        }
                        catch (IOException)
                        {

                        }

                    }
                    
                }
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            }


            return retVal;
        }

        /// <summary>
        /// When a baseline is switch afterwards the packet can switch back to the current baseline
        /// </summary>
        /// <returns>True if the switch to the current baseline is succesfull</returns>
        public virtual bool SwitchToCurrentBaseline()
        {

            if (initItems != null)
            {

                this.Items = this.initItems;
                this.myCurrentBaseline = this.initBaseline;
                return true;
                
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// Returns an independent copy of the data packet
        /// </summary>
        /// <returns>A copy of this object</returns>
        /// <remarks>This implementation copies the references of the packet and makes a deep copy of its items
        /// </remarks>
        public virtual object  Clone()
        {

            //Copy the packet into a new packet
            DataPacket myPacket = null;
            IEnumerator Iter = null;
            IEnumerator Iter2 = null;
            string tmpStr;
            XmlNode nd = null;
            
            //Initialize the packet
            tmpStr = null;
            myPacket = new DataPacket();
            myPacket.initItems = this.initItems;
            myPacket.myCurrentBaseline = this.myCurrentBaseline;
            myPacket.initBaseline = this.initBaseline;
            myPacket.myManager = this.myManager;
            myPacket.myDoc = this.myDoc;
            myPacket.myProjectPath = this.myProjectPath;

            //Clone the items
            if (this.Items != null)
            {

                //Perform a deep copy of the nodes
                myPacket.Items = new ArrayList();
                Iter2 = this.Items.GetEnumerator();
                while (Iter2.MoveNext())
                {

                    nd = (XmlNode)Iter2.Current;
                    
                    //Make the deep copy of the node
                    myPacket.Items.Add(nd.CloneNode(true));

                }

            }

            //Clone the strItems
            if (this.StrItems != null)
            {

                //Perform a deep copy of the nodes
                myPacket.StrItems  = new ArrayList();
                Iter = this.StrItems.GetEnumerator();
                while (Iter.MoveNext())
                {
                    tmpStr = (string)Iter.Current;

                    //Make the deep copy of the node
                    myPacket.StrItems.Add(String.Copy(tmpStr));

                }

            }

            return myPacket;
        }

        /// <summary>
        /// Converts an object to a stream of bytes
        /// </summary>
        /// <param name="obj">The object to convert</param>
        /// <returns>A byte array of the data likning to the object</returns>
        static public byte[] ToByte(object obj)
        {

            //Define the memory stream into whihc we are serializing
            MemoryStream ms = null;
            IFormatter bf = null;

            //Serialize the array
            bf = new BinaryFormatter();
            ms = new MemoryStream();

            bf.Serialize(ms, obj);

            //Take the bytestream from the memory stream
            return ms.ToArray();


        }

        /// <summary>
        /// Static method that converts a byte stream into an object. This is the inverse method of ToByte
        /// </summary>
        /// <param name="stream">The serialized byte stream</param>
        /// <returns>An object that corresponds to the description given by the stream</returns>
        static public object ToObject(byte[] stream)
        {

            //Define the memory stream into whihc we are serializing
            MemoryStream ms = null;
            IFormatter bf = null;

            ms = new MemoryStream();

            bf = new BinaryFormatter();
            ms.Write(stream, 0, stream.Length);

            //Sets the memory stream properly
            ms.Seek(0, System.IO.SeekOrigin.Begin);

            return bf.Deserialize(ms);
        }
    }
}
