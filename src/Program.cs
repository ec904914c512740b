/*
 * Hosts the console session. It creates the core, loads and enables the plugins, and starts two
 * background threads before reading commands until exit. loopPlugin repeatedly passes the core by
 * reference to every plugin's looping, but only while core.STATUS is true. DataTimeLoop writes the
 * elapsed milliseconds of the current one-second window into core.Api.DataTime. Both loopPlugin
 * and /plugin reload take a lock on the plugin object, so the list cannot change while the loop is
 * iterating over it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Osu_MemoryApi.console;
using Osu_MemoryApi.PluginManagement;

namespace Osu_MemoryApi
{
    /// <summary>
    /// Runs the whole session from the constructor. Main only constructs it, and the constructor
    /// returns only after /exit or /stop, or at the end of input.
    /// </summary>
    class Program
    {
        public Plugin plugin = new PluginManagement.Plugin();
        /// <summary>
        /// Shared with both worker threads and handed to plugins by ref, so a plugin can replace
        /// this object and later reads here see the new one.
        /// </summary>
        private Core.Core core = null;

        public Program()
        {
            logoStart();
            Console.WriteLine("Loading Core...");
            core = new Core.Core();
            while (core == null)
            {
                
            }
            Console.WriteLine("Loading Plugin...");
            // On a first start the plugins folder may not exist yet, and load needs it.
            System.IO.Directory.CreateDirectory(Environment.CurrentDirectory + "/plugins/");
            plugin.load();
            Console.WriteLine($"Size plugin: {plugin.plugins.Count}");

            // This first enable pass takes no lock, because neither worker thread has been started
            // yet.
            foreach (IPlugin p in plugin.plugins)
            {
                Console.Write($"{p.getPluginInfo().Name}:");
                p.onEnable();
                p.window();
            }

            // Plugin loop thread, started once every plugin is enabled
            Thread pluginThread = new Thread(loopPlugin);
            pluginThread.IsBackground = true;
            pluginThread.Start();

            Thread dataTimeThread = new Thread(DataTimeLoop);
            dataTimeThread.IsBackground = true;
            dataTimeThread.Start();

            // Commands are matched by substring in the order below, and the first match wins. For
            // example, "/plugin /exit" ends the session because /exit is tested before /plugin,
            // and any line containing "/help" only prints help.
            while (true)
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.Write("->");
                string command = OsuConsole.ReadLine();
                // End of input ends the session as /exit does, without the message.
                if (command == null)
                {
                    break;
                }
                if (command.Contains("/help"))
                {
                    OsuConsole.WriteLine("Command /help ");
                }
                else if (command.Contains("/test"))
                {
                    OsuConsole.WriteLineRed($"{core.STATUS}");
                }
                else if (command.Contains("/exit") || command.Contains("/stop"))
                {
                    OsuConsole.WriteLineRed("End program");
                    break;
                }
                else if (command.Contains("/clear") || command.Contains("/cls"))
                {
                    Console.Clear();
                    logoStart();
                }
                else if (command.Contains("/plugin"))
                {
                    // The subcommand must appear as an exact substring; any other line containing
                    // "/plugin" falls through to the usage text.
                    if (command.Contains("/plugin size"))
                    {
                        OsuConsole.WriteLine($"Size plugin: {plugin.plugins.Count}");
                    }
                    else if (command.Contains("/plugin list"))
                    {
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine($"=================> List Plugin <=================");
                        Console.ForegroundColor = ConsoleColor.DarkYellow;

                        // The shown numbers start at 1, one higher than the zero-based index
                        // Plugin.remove takes.
                        int n = 0;

                        foreach (IPlugin p in plugin.plugins)
                        {
                            n++;
                            Console.WriteLine($"{n} = {p.getPluginInfo().Name} - Description:{p.getPluginInfo().Description} | Author:{p.getPluginInfo().Author} | Version:{p.getPluginInfo().Version}");
                        }

                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine($"=================================================");
                    }
                    else if (command.Contains("/plugin reload"))
                    {
                        // If onDisable or load throws, the remaining steps are skipped. The list
                        // keeps whatever was in it at that point, including any plugins added
                        // before a failed load, which are not enabled. The error message is
                        // printed and the loop continues.
                        try
                        {
                            // load appends to the list, so clearing first keeps each plugin from
                            // being listed twice. The old plugins are disabled and the new ones
                            // enabled. The lock keeps loopPlugin off the list meanwhile.
                            lock (plugin)
                            {
                                foreach (IPlugin p in plugin.plugins)
                                {
                                    p.onDisable();
                                }
                                plugin.removeAll();
                                plugin.load();
                                foreach (IPlugin p in plugin.plugins)
                                {
                                    p.onEnable();
                                    p.window();
                                }
                            }
                            OsuConsole.WriteLine($"Success reload plugin");
                        }
                        catch (Exception e)
                        {
                            OsuConsole.WriteLineRed($"Error reload plugin: {e.Message}");
                        }
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.DarkCyan;
                        Console.WriteLine($"=================> /plugin <=================");
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine($"-> /plugin        - Information plugin");
                        Console.WriteLine($"-> /plugin size   - Size plugin");
                        Console.WriteLine($"-> /plugin list   - List plugin");
                        Console.WriteLine($"-> /plugin reload - Relaod plugin");
                        Console.ForegroundColor = ConsoleColor.DarkCyan;
                        Console.WriteLine($"=============================================");
                        Console.ForegroundColor = ConsoleColor.White;
                    }
                }
                else
                {
                    OsuConsole.WriteLineRed("Error Command");
                }
            }

            // Reached only after /exit or /stop, or at the end of input. It disables whatever is in
            // the list at that moment.
            foreach (IPlugin p in plugin.plugins)
            {
                p.onDisable();
            }
        }

        /// <summary>
        /// Tracks time in one-second windows based on Environment.TickCount. For example, if a
        /// window starts at tick 5000, then at tick 5420 DataTime is 420. At tick 6000 or later,
        /// the number of iterations counted in that window moves into iFPS and the window restarts,
        /// so DataTime falls back to 0.
        /// </summary>
        public void DataTimeLoop()
        {
            long startTargetTime = Environment.TickCount;
            int iFPS = 1;
            int FPSCount = 0;

            float targetTime = 1f;
            float dt = 0.0f;
            while (true)
            {
                int currentTargetTime = Environment.TickCount;

                if (currentTargetTime - startTargetTime >= 1000)
                {
                    iFPS = FPSCount;
                    FPSCount = 0;
                    startTargetTime = currentTargetTime;
                }
                FPSCount++;

                core.Api.DataTime = currentTargetTime - startTargetTime;

                // dt sums the DataTime values and is capped at targetTime. Once any value of 1 ms
                // or more has been added, dt stays at 1.
                dt += core.Api.DataTime;
                if (dt>targetTime)
                {
                    dt = targetTime;
                }

                float alpha = dt / targetTime;
            }
        }

        /// <summary>
        /// Runs for the life of the process on a background thread. While core.STATUS is false it
        /// only sleeps, so plugins receive no looping calls.
        /// </summary>
        public void loopPlugin()
        {
            Console.WriteLine("TEST");
            while (true)
            {
                if (core.STATUS)
                {
                    lock (plugin)
                    {
                        foreach (IPlugin p in plugin.plugins)
                        {
                            p.looping(ref core);
                        }
                    }
                }
                // The one-millisecond sleep paces each pass, including when the status is false;
                // the real delay follows the operating system's timer resolution.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Both worker threads are background threads, so the process ends when this returns.
        /// </summary>
        static void Main(string[] args)
        {
            new Program();
        }

        /// <summary>
        /// Printed at startup and again after /clear, because Console.Clear wipes it from the
        /// screen.
        /// </summary>
        void logoStart()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("=-=-=-=-=-=-=-=-=-=-=-=");
            Console.WriteLine("=-   Osu!MemoryApi   -=");
            Console.WriteLine("=---------------------=");
            Console.WriteLine($"=- Version:  1.0.0.0 -=");
            Console.WriteLine("=---------------------=");
            Console.WriteLine("=- Launcher: 0.1     -=");
            Console.WriteLine("=-=-=-=-=-=-=-=-=-=-=-=");
            Console.ForegroundColor = ConsoleColor.White;
        }
    }
}
