namespace DataToolBox
{
    /// <summary>
    /// How a properties dialog is opened: on a new node, or to edit an existing one.
    /// </summary>
    public enum FormModes
    {
        NEW,
        EDIT
    }
}
