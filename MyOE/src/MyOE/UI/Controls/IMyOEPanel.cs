using System.Drawing;
using System.Windows.Forms;
using MyOE.Data.Folders;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A view of the main window (contacts, ...) with its own menu, tool bar and left panel.
    /// </summary>
    public interface IMyOEPanel
    {
        MenuStrip MainMenu { get; }
        ToolStrip ToolBar { get; }
        Control Control { get; }
        Control LeftPanel { get; }
        Image Image { get; }
        string Label { get; }
        string Key { get; }
        IFolderItem DefaultFolder { get; }
        bool Highlighted { get; }
        bool SupportFolderItem(FolderItem folder);
        void SetCurrentFolder(FolderItem folder);
        void ProcessShortCut(object sender, KeyEventArgs e);
    }
}
