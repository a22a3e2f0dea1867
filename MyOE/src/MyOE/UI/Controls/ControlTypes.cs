using System.Drawing;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// Kind of an information line; Info and Information are the same.
    /// </summary>
    public enum InfoType
    {
        Info,
        Information = Info,
        Warning
    }

    /// <summary>
    /// What an image combo box shows for an entry.
    /// </summary>
    public interface IImageComboBoxItem
    {
        Image Image { get; }
        string Text { get; }
    }

    /// <summary>
    /// What DrawItem returns: the row was drawn, or it has no height.
    /// </summary>
    public enum GenericSize
    {
        NothingHigh,
        Done
    }
}
