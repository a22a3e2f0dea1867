/*
 * Opens the server list dialog without blocking, owned by the main window or by a given form.
 */
using System.Windows.Forms;

namespace MyOE.Adapter
{
    public static class ServerAdapter
    {
        public static void ConfigureServerDialog()
        {
            ConfigureServerDialog(MyOE.UI.MainWindow.Instance);
        }

        /// <summary>
        /// Show returns at once. Owning the dialog keeps it above the parent and closes it along
        /// with the parent.
        /// </summary>
        public static void ConfigureServerDialog(Form parent)
        {
            MyOE.Data.Servers.Dialog.ServerListDialog dlg = new MyOE.Data.Servers.Dialog.ServerListDialog();
            parent.AddOwnedForm(dlg);
            dlg.Owner = parent;
            dlg.Show();
        }
    }
}
