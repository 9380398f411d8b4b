using System;
using System.Xml;

namespace ToolInterfaces
{
    /// <summary>
    /// The event arguments posted when  anmodification is made to the baseline
    /// </summary>
    /// <remarks>
    /// The arguments provide the type of event and the xml node which has been modified
    /// </remarks>
    public class BaselineEventArgs
    {

        /// <summary>
        /// The type of modificaiton
        /// </summary>
        public BaselineEventType Type;

        /// <summary>
        /// The item for which the event occurred
        /// </summary>
        public XmlNode Item;

        /// <summary>
        /// CTOR for the class
        /// </summary>
        /// <param name="t">The type of the event</param>
        /// <param name="n">The node which has been modified</param>
        public BaselineEventArgs(BaselineEventType t, XmlNode n)
        {
            this.Type = t;
            this.Item = n;
        }
    }

}
