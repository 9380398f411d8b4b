using System.Xml;
using ToolInterfaces;

namespace DataToolBox
{
    /// <summary>
    /// Control to edit a series: the fields of its SERIES definition in the data model,
    /// built and saved as ItemEditor does it for an item.
    /// </summary>
    public class SeriesEditor : ItemEditor
    {
        public SeriesEditor(IDataManager GMan) : base(GMan)
        {
        }

        /// <summary>
        /// Get or set the series being edited
        /// </summary>
        public XmlNode Series
        {
            get
            {
                return Item;
            }
            set
            {
                Item = value;
            }
        }
    }
}
