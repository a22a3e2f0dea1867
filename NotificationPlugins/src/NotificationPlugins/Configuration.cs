/*
 * Registers a settings page titled Message notification under the Notification folder, with no
 * startup work in Init.
 */
using System;

namespace NotificationPlugins
{
    public class Configuration : MyOE.Plugins.ConfigurationPlugin
    {
        public override string Folder
        {
            get { return "Notification"; }
        }

        public override void Init()
        {

        }

        public override string Caption
        {
            get { return "Message notification"; }
        }

        public override System.Windows.Forms.UserControl Pane
        {
            // Every read builds a new NotificationSettings control instead of reusing one.
            get { return new NotificationSettings(); }
        }

        public override MyOE.Plugins.PluginInfo PluginInfo
        {
            get
            {
                return new MyOE.Plugins.PluginInfo("Settings for notification plugin",
                    new Version(0, 1), "© 2003, Alex Sample");
            }
        }
    }
}
