/*
 * Finds plugin types in the DLLs under a plugins folder in the current directory and creates one
 * instance of each. It keeps them in a public list that the caller enables, loops, disables and
 * clears. Loading only appends to the list, so a reload has to clear it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;

namespace Osu_MemoryApi.PluginManagement
{
    /// <summary>
    /// Metadata returned by each plugin; the host prints these four fields and uses them for
    /// nothing else.
    /// </summary>
    public struct PluginInfo
    {
        public string Name;
        public string Author;
        public string Version;
        public string Description;
    }

    public interface IPlugin
    {
        PluginInfo getPluginInfo();
        void onEnable();
        void onDisable();

        void looping(ref Core.Core core);

        void window();
    }

    public class Plugin
    {
        public List<IPlugin> plugins = new List<IPlugin>();
        
        public Plugin()
        {

        }

        public void load()
        {
            // GetFiles throws if the folder is missing, which is why the caller creates it before
            // loading.
            string[] libPath = System.IO.Directory.GetFiles( Environment.CurrentDirectory+ "/plugins/", "*.dll");

            foreach (string lib in libPath)
            {
                Assembly assembly = Assembly.LoadFile(lib);
                // GetInterfaces includes inherited interfaces, so subclasses of a plugin type are
                // picked up too. Each match is created through its parameterless constructor. A
                // type that cannot be created makes CreateInstance throw, which ends the load and
                // leaves the instances added so far in the list.
                foreach(Type type in assembly.GetTypes().Where(a=> a.GetInterfaces().Contains(typeof(IPlugin))))
                {
                    plugins.Add((IPlugin) Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// id is a zero-based list index; an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void remove(int id)
        {
            plugins.RemoveAt(id);
        }

        public void removeAll()
        {
            plugins.Clear();
        }
    }
}
