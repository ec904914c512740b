/*
 * Checks three things: loading plugins appends to the list rather than replacing it, remove takes
 * a list index, and loading without a plugins folder throws.
 */
using System;
using System.IO;
using Osu_MemoryApi.PluginManagement;
using Xunit;

namespace Osu_MemoryApi.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadAppendsAndRemoveTakesByIndex()
        {
            string before = Environment.CurrentDirectory;
            // load finds plugins/ relative to the current directory, so the test moves into a
            // fresh folder holding ExamplePlugin.dll and restores the old directory in finally.
            Environment.CurrentDirectory = ProgramTests.PluginFolder();
            try
            {
                Plugin plugin = new Plugin();
                plugin.load();
                plugin.load();
                Assert.Equal(2, plugin.plugins.Count);
                Assert.Equal("ExamplePlugin", plugin.plugins[0].getPluginInfo().Name);

                plugin.remove(0);
                Assert.Single(plugin.plugins);
                // After the first removal only index 0 remains, so index 1 is out of range.
                Assert.Throws<ArgumentOutOfRangeException>(() => plugin.remove(1));

                plugin.removeAll();
                Assert.Empty(plugin.plugins);

                Directory.Delete("plugins", true);
                Assert.Throws<DirectoryNotFoundException>(() => plugin.load());
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }
        }
    }
}
