/*
 * Counts how many times the host calls its loop method and keeps the latest core DataTime,
 * printing both on disable. Enable and window each print just one line.
 */
using System;
using Osu_MemoryApi.PluginManagement;

namespace ExamplePlugin
{
    public class ExamplePlugin : IPlugin
    {
        private int calls = 0;
        /// <summary>
        /// Stays -1 until looping runs, so the disable line shows DataTime=-1 whenever the loop
        /// never ran.
        /// </summary>
        private long lastDataTime = -1;

        public PluginInfo getPluginInfo()
        {
            return new PluginInfo { Name = "ExamplePlugin", Author = "Osu!MemoryApi", Version = "1.0", Description = "Counts its loop calls" };
        }

        public void onEnable()
        {
            Console.WriteLine("ExamplePlugin enabled");
        }

        public void window()
        {
            Console.WriteLine("ExamplePlugin window");
        }

        public void looping(ref Core.Core core)
        {
            calls++;
            lastDataTime = core.Api.DataTime;
        }

        public void onDisable()
        {
            Console.WriteLine($"ExamplePlugin disabled: calls={calls} DataTime={lastDataTime}");
        }
    }
}
