using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Parameters;

namespace DataToolBox
{
    /// <summary>
    /// The properties of a new or an existing item: the action wizard on one field for each
    /// ATTRIBUTE of its model ITEM. OK writes the changed values into the item; Cancel leaves it
    /// as it was. The caller runs the triggers, adds or edits the item and ends the user operation.
    /// </summary>
    public class ItemProperties : ActionWizard
    {
        private XmlNode myItem;

        public ItemProperties(XmlNode Item, GeneralManager GMan, FormModes Mode)
            : base(Title(Item, GMan, Mode), ItemParameters(Item, GMan))
        {
            myItem = Item;
        }

        /// <summary>
        /// The title of an item's or a series' properties
        /// </summary>
        internal static string Title(XmlNode Item, GeneralManager GMan, FormModes Mode)
        {
            DataManager dm = GMan.GetItemSource(Item);

            if (Mode == FormModes.NEW)
                return "New " + dm.GetNodeTypeDescription(Item);
            return "Properties of " + dm.GetNodeDescription(Item);
        }

        private static ArrayList ItemParameters(XmlNode Item, GeneralManager GMan)
        {
            ArrayList parms = new ArrayList(ParametersManager.BuildAllParameters(GMan.GetItemSource(Item).GetModelNode(Item)) ?? new IParameter[0]);
            Hashtable settings = GMan.Container.UserProfileForAttributes;

            foreach (IParameter p in parms)
            {
                ItemEditor.RestoreUserSettings(p, settings);
                p.RestoreValueFromItem(Item);
            }
            return parms;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            //Do not save unchanged data
            if (DialogResult == DialogResult.OK)
            {
                for (int i = 0; i < myParameters.Count; i++)
                {
                    if (((IParameter)myParameters[i]).Value != (string)InitialValues[i])
                        ((IParameter)myParameters[i]).SaveValueInItem(myItem);
                }
            }
            base.OnFormClosed(e);
        }
    }
}
