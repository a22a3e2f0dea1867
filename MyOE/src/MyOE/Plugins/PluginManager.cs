/*
 * Builds the plug-in registry at start-up. Init collects the program's own assembly first, then
 * each DLL in the application folder that references it by name, and hands every exported
 * non-abstract type to Load, which sorts it by base type. Init also hooks saving of the spam
 * filters to the application's exit. GUIInitPlugins must run after Init, because it calls the GUI
 * plug-ins that Load recorded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MyOE.Plugins
{
    /// <summary>
    /// Finds the plug-ins among the public classes of the program and of the DLLs in its folder
    /// that reference it: spam filters, event and configuration plug-ins are created and started;
    /// match filters, filter actions and filter generators are only recorded by type (their users
    /// create them).
    /// </summary>
    public static class PluginManager
    {
        /// <summary>
        /// Load adds every spam filter it creates to SpamFilterPlugins, which the exit handler
        /// saves.
        /// </summary>
        public static SpamFilterManager SpamFiltersManager = new SpamFilterManager();
        public static List<ConfigurationPlugin> ConfigurationPlugins = new List<ConfigurationPlugin>();
        public static List<Type> FilterMatchType = new List<Type>();
        public static List<Type> FilterActionType = new List<Type>();
        public static List<Type> FilterGeneratorType = new List<Type>();
        static List<IGUIInitilization> _guiPlugins = new List<IGUIInitilization>();

        public static void Init(IMyOEHost host)
        {
            Assembly self = typeof(PluginManager).Assembly;
            List<Assembly> assemblies = new List<Assembly>();
            assemblies.Add(self);
            // Only *.dll files are scanned; a file that fails to load or read is traced and
            // skipped, and one that does not reference this assembly is ignored.
            foreach (string file in Directory.GetFiles(host.ApplicationFolder, "*.dll"))
            {
                try
                {
                    Assembly a = Assembly.LoadFrom(file);
                    foreach (AssemblyName name in a.GetReferencedAssemblies())
                        if (name.Name == self.GetName().Name)
                            assemblies.Add(a);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(file + ": " + e.Message, "plugins");
                }
            }

            foreach (Assembly a in assemblies)
            {
                try
                {
                    // Each type has its own try, so a type whose constructor or Init throws
                    // (including one without a public parameterless constructor) is traced and the
                    // other types still load.
                    foreach (Type t in a.GetExportedTypes())
                        try
                        {
                            if (!t.IsAbstract)
                                Load(t);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(t.FullName + ": " + e, "plugins");
                        }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(a.FullName + ": " + e, "plugins");
                }
            }

            // Spam filters keep what they learnt.
            Application.ApplicationExit += delegate
            {
                foreach (SpamFilter filter in SpamFiltersManager.SpamFilterPlugins)
                    filter.SaveFilterInformations();
            };
        }

        /// <summary>
        /// The checks run in order and the first match wins; the generator check uses
        /// IsAssignableFrom because IMatchFilterGenerator is an interface, which IsSubclassOf never
        /// matches.
        /// </summary>
        static void Load(Type t)
        {
            object plugin = null;
            // SpamFilterManager is itself a SpamFilter subclass and is excluded so that the
            // manager is not registered as a filter of itself.
            if (t.IsSubclassOf(typeof(SpamFilter)) && t != typeof(SpamFilterManager))
            {
                SpamFilter filter = (SpamFilter)Activator.CreateInstance(t);
                filter.Init();
                SpamFiltersManager.SpamFilterPlugins.Add(filter);
                plugin = filter;
            }
            else if (t.IsSubclassOf(typeof(EventPlugin)))
            {
                EventPlugin ep = (EventPlugin)Activator.CreateInstance(t);
                ep.Init(EventPluginHost.Instance);
                plugin = ep;
            }
            else if (t.IsSubclassOf(typeof(ConfigurationPlugin)))
            {
                ConfigurationPlugin cp = (ConfigurationPlugin)Activator.CreateInstance(t);
                cp.Init();
                ConfigurationPlugins.Add(cp);
                plugin = cp;
            }
            else if (t.IsSubclassOf(typeof(MatchFilter)))
                FilterMatchType.Add(t);
            else if (t.IsSubclassOf(typeof(FilterAction)))
                FilterActionType.Add(t);
            else if (typeof(IMatchFilterGenerator).IsAssignableFrom(t))
                FilterGeneratorType.Add(t);
            // Only created plug-ins (spam, event, configuration) can register for GUIInit; types
            // that are only recorded never do.
            if (plugin is IGUIInitilization)
                _guiPlugins.Add((IGUIInitilization)plugin);
            if (plugin != null)
                Trace.WriteLine("Loaded " + t.FullName, "plugins");
        }

        /// <summary>
        /// Called once the main window exists (Global.PostInit).
        /// </summary>
        public static void GUIInitPlugins()
        {
            // Runs in discovery order: the program's own plug-ins before those of the DLLs.
            foreach (IGUIInitilization plugin in _guiPlugins)
                plugin.GUIInit();
        }
    }
}
