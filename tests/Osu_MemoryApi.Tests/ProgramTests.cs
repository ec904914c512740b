/*
 * Runs the built program through dotnet with piped input and output, feeding it commands and
 * checking what it prints. PluginFolder makes a temporary folder containing
 * plugins/ExamplePlugin.dll, and Start launches the program there. Finish reads all output,
 * requires exit code 0 and strips the TEST lines. The tests cover every command, a start with no
 * plugins folder, and plugin looping while an osu! process runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Osu_MemoryApi.Tests
{
    /// <summary>
    /// Runs the built program as a user does, in a folder whose plugins/ holds the example.
    /// One class, so the sessions never overlap with the stand-in running.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Each call makes a new folder, and the build must put ExamplePlugin.dll next to the test
        /// assemblies for the copy to work.
        /// </summary>
        public static string PluginFolder()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "plugins"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "ExamplePlugin.dll"), Path.Combine(dir, "plugins", "ExamplePlugin.dll"));
            return dir;
        }

        static Process Start(string folder)
        {
            // The working directory is the given folder, so the program loads that folder's
            // plugins.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Osu_MemoryApi.dll"));
            info.WorkingDirectory = folder;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        static string Finish(Process program)
        {
            // Reading to end waits until the program closes its output; after 20 seconds Result
            // throws, so a hung program fails the test instead of blocking it.
            string output = program.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(20)).Result;
            Assert.True(program.WaitForExit(5000), "the program did not end");
            Assert.Equal(0, program.ExitCode);
            // loopPlugin prints TEST from its own thread at any point, even between other lines.
            return output.Replace("TEST\n", "");
        }

        [Fact]
        public void SessionAnswersEveryCommand()
        {
            Process program = Start(PluginFolder());
            // Ending with /exit lets the whole session run without further input.
            program.StandardInput.Write("/help\n/test\n/plugin\n/plugin size\n/plugin list\n/plugin reload\n/cls\n/nothing\n/exit\n");
            string output = Finish(program);

            Assert.Contains("=-   Osu!MemoryApi   -=", output);
            Assert.Contains("Loading Core...\nLoading Plugin...\nSize plugin: 1\n", output);
            Assert.Contains("ExamplePlugin:ExamplePlugin enabled\nExamplePlugin window\n", output);
            Assert.Matches(@"->\[\d+-\d+-\d+ \d+:\d+:\d+\]-> Command /help", output);
            Assert.Contains("-> False\n", output);
            Assert.Contains("-> /plugin reload - Relaod plugin", output);
            Assert.Contains("-> Size plugin: 1\n", output);
            Assert.Contains("1 = ExamplePlugin - Description:Counts its loop calls | Author:Osu!MemoryApi | Version:1.0\n", output);
            // A reload disables the plugin, enables it, reruns window and only then reports
            // success; calls stays 0 in this session.
            Assert.Matches(@"->ExamplePlugin disabled: calls=0 DataTime=-1\nExamplePlugin enabled\nExamplePlugin window\n\[[^\]]+\]-> Success reload plugin\n", output);
            Assert.Equal(2, Regex.Matches(output, "Launcher: 0.1").Count);
            Assert.Contains("-> Error Command\n", output);
            Assert.Contains("-> End program\nExamplePlugin disabled: calls=0 DataTime=-1\n", output);
        }

        [Fact]
        public void StartsWithoutAPluginsFolder()
        {
            Process program = Start(Directory.CreateTempSubdirectory().FullName);
            program.StandardInput.Write("/exit\n");
            Assert.Contains("Size plugin: 0\n", Finish(program));
        }

        [Fact]
        public void PluginsLoopWhileTheGameRuns()
        {
            string game = AppContext.BaseDirectory;
            // Climbs parent folders from the test output folder until one holds stubs/osu!, whose
            // running process makes Core.STATUS true.
            while (!File.Exists(Path.Combine(game, "stubs", "osu!")))
            {
                game = Path.GetDirectoryName(game);
            }
            Process osu = Process.Start(Path.Combine(game, "stubs", "osu!"));
            try
            {
                Process program = Start(PluginFolder());
                program.StandardInput.Write("/test\n/plugin reload\n/plugin reload\n/plugin reload\n/plugin list\n");
                // The pause gives the looping thread time to call the plugin, so after /stop calls
                // is at least 1 and DataTime lies between 0 and 1000.
                Thread.Sleep(1500);
                program.StandardInput.Write("/stop\n");
                string output = Finish(program);

                Assert.Contains("-> True\n", output);
                Assert.Equal(3, Regex.Matches(output, "Success reload plugin").Count);
                Assert.Single(Regex.Matches(output, "1 = ExamplePlugin"));
                Match disabled = Regex.Match(output, @"-> End program\nExamplePlugin disabled: calls=(\d+) DataTime=(\d+)\n");
                Assert.True(disabled.Success, output);
                Assert.InRange(int.Parse(disabled.Groups[1].Value), 1, int.MaxValue);
                Assert.InRange(long.Parse(disabled.Groups[2].Value), 0, 1000);
            }
            finally
            {
                // Kill(true) also ends child processes and runs even when an assertion fails.
                osu.Kill(true);
            }
        }
    }
}
