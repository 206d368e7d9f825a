/*
 * These tests run the built copy2execute executable as a separate process and check where it
 * copies a freshly built file and what it prints. Each test's config file names an output root and
 * a host root under the test's temp folder. Build lays out an output folder named from
 * configuration, platform and toolset, plus the host folder. Run passes the arguments with the
 * config name last, and the assertions check the copied file and the printed messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace copy2execute.Tests
{
    // Each test runs the built executable as the post-build event does, with a config file of
    // its own beside it and its own output root and host folder under a temp folder.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh temp root that
        /// Dispose removes.
        /// </summary>
        readonly String Root = Directory.CreateTempSubdirectory("copy2execute").FullName;
        /// <summary>
        /// The config sits beside the shared executable, so a per-instance GUID name keeps tests
        /// from overwriting each other's config.
        /// </summary>
        readonly String Config = Guid.NewGuid().ToString("N") + ".txt";

        /// <summary>
        /// The output root is the first line and the host root the second; each line ends in a
        /// newline.
        /// </summary>
        String ConfigLines => Path.Combine(Root, "out") + "\n" + Path.Combine(Root, "host") + "\n";

        public void Dispose()
        {
            // The config is outside Root, so it is deleted on its own; File.Delete does not throw
            // when no config was written.
            File.Delete(Path.Combine(AppContext.BaseDirectory, Config));
            Directory.Delete(Root, true);
        }

        // Writes the config (unless null) beside the executable, runs it with the arguments and
        // the config's name, and returns what it printed.
        String Run(String configText, params String[] args)
        {
            if (configText != null)
                File.WriteAllText(Path.Combine(AppContext.BaseDirectory, Config), configText);
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "copy2execute"), args);
            start.ArgumentList.Add(Config);
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Reading all of stdout before WaitForExit stops the child from blocking on a full
                // pipe.
                String output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        // Puts Plug.dll into an output folder and makes the host's sys folder.
        void Build(String folder, String sys)
        {
            Directory.CreateDirectory(Path.Combine(Root, "out", folder));
            File.WriteAllText(Path.Combine(Root, "out", folder, "Plug.dll"), "new build");
            Directory.CreateDirectory(Path.Combine(Root, "host", sys));
        }

        [Fact]
        public void CopiesBuiltFileOverEarlierCopy()
        {
            // The folder name is [configuration]-[platform]-[toolset], matching the arguments
            // "Release", "Win32", "v110".
            Build("[Release]-[Win32]-[v110]", "sys20");
            File.WriteAllText(Path.Combine(Root, "host", "sys20", "Plug.dll"), "old build");

            String output = Run(ConfigLines, "Plug", "v110", "Release", "Win32", ".dll");

            Assert.Equal("new build", File.ReadAllText(Path.Combine(Root, "host", "sys20", "Plug.dll")));
            Assert.Contains("成功。", output);
        }

        [Theory]
        [InlineData("V110", "Win32", "[Release]-[Win32]-[V110]", "sys20")]
        [InlineData("v141", "x64", "[Release]-[x64]-[v141]", "sys23x64")]
        [InlineData("v143", "Win32", "[Release]-[Win32]-[v143]", "sys23")]
        [InlineData("v100", "Win32", "[Release]-[Win32]-[v100]-[]-[]", "sys19")]
        public void PicksHostFolderAndOutputLayout(String toolset, String platform, String folder, String sys)
        {
            Build(folder, sys);

            Run(ConfigLines, "Plug", toolset, "Release", platform, ".dll");

            Assert.True(File.Exists(Path.Combine(Root, "host", sys, "Plug.dll")));
        }

        [Fact]
        public void CopiesNewerOfBothLayouts()
        {
            Build("[Release]-[Win32]-[v110]", "sys20");
            File.WriteAllText(Path.Combine(Root, "out", "[Release]-[Win32]-[v110]", "Plug.dll"), "old build");
            Directory.CreateDirectory(Path.Combine(Root, "out", "[Release]-[Win32]-[v110]-[]-[]"));
            // The pause gives the second layout's file a later write time, so the program has to
            // compare times, not just take the first layout.
            Thread.Sleep(100);
            Build("[Release]-[Win32]-[v110]-[]-[]", "sys20");

            Run(ConfigLines, "Plug", "v110", "Release", "Win32", ".dll");

            Assert.Equal("new build", File.ReadAllText(Path.Combine(Root, "host", "sys20", "Plug.dll")));
        }

        [Fact]
        public void ReportsEachMistake()
        {
            // Four arguments plus the config name is one too few.
            Assert.Contains("参数不足。", Run(null, "Plug", "v110", "Release", "Win32"));
            Assert.Contains(Config + "文件未找到。", Run(null, "Plug", "v110", "Release", "Win32", ".dll"));
            // A config with only the output line is reported as malformed.
            Assert.Contains(Config + "文件错误。", Run(Path.Combine(Root, "out") + "\n", "Plug", "v110", "Release", "Win32", ".dll"));

            Build("[Release]-[Win32]-[v110]", "sys19");
            String sys20 = Path.Combine(Root, "host", "sys20");
            // Only sys19 exists, so the v110 run must name the missing sys20 folder, with a
            // trailing separator, and not create it.
            Assert.Contains(sys20 + Path.DirectorySeparatorChar + "不存在。", Run(ConfigLines, "Plug", "v110", "Release", "Win32", ".dll"));
            Assert.False(Directory.Exists(sys20));

            // Neither v100 layout holds Other.dll, so both candidate paths are printed.
            String output = Run(ConfigLines, "Other", "v100", "Release", "Win32", ".dll");
            Assert.Contains("没有找到任何文件！", output);
            Assert.Contains("path1:" + Path.Combine(Root, "out", "[Release]-[Win32]-[v100]", "Other.dll"), output);
            Assert.Contains("path2:" + Path.Combine(Root, "out", "[Release]-[Win32]-[v100]-[]-[]", "Other.dll"), output);
        }
    }
}
