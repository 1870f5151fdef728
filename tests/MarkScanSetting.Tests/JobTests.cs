/*
 * End-to-end tests that give each test instance its own temporary work folder and start a PHP
 * built-in web server on a free loopback port, serving that folder's doc subfolder. Each test then
 * launches a renamed copy of the built executable under Mono, pointing it at the server and the
 * test's temp folder through environment variables. Tests find windows by exact title with
 * xdotool, click them, wait up to 30 seconds for the program to end, and then check the files it
 * left in the work folder. Dispose kills both processes and deletes the work folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MarkScanSetting.Tests
{
    // Each test runs the built program as its users do: under Mono on the X display, against stubs/setup-server.php,
    // clicking its windows with xdotool. The Windows paths of the form are plain names in the working folder.
    public class JobTests : IDisposable, IClassFixture<JobTests.Display>
    {
        // Holds a connection to the X display, so that Xvfb does not reset between two programs and refuse the next one.
        public sealed class Display : IDisposable
        {
            /// <summary>
            /// The fixture starts this once for the whole class. "sleep 3600" keeps the xdotool
            /// process, and so its display connection, alive for up to an hour, until Dispose kills
            /// it.
            /// </summary>
            readonly Process holder = Process.Start(new ProcessStartInfo("xdotool", "sleep 3600") { RedirectStandardOutput = true });
            public void Dispose() => holder.Kill();
        }

        /// <summary>
        /// From the test output folder (bin/configuration/framework under the test project, then
        /// tests), five levels up is the repository root.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", ".."));
        /// <summary>
        /// Parent.Name is the test build's configuration folder, such as Debug, so the program is
        /// taken from the same configuration's net48 output.
        /// </summary>
        static readonly string Build = Path.Combine(Root, "src", "MarkScanSetting", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48");
        const string InstallPath = "c:\\MarkScan\\MarkScan2\\";

        /// <summary>
        /// Removed in Dispose. Its tmp subfolder becomes TMPDIR, and doc/Archive holds the zips the
        /// server offers.
        /// </summary>
        readonly string Work = Directory.CreateTempSubdirectory("markscan").FullName;
        readonly string Tmp;
        readonly Process Server;
        readonly int Port;
        Process Program;

        public JobTests()
        {
            Tmp = Directory.CreateDirectory(Path.Combine(Work, "tmp")).FullName;
            Directory.CreateDirectory(Path.Combine(Work, "doc", "Archive"));
            // Port 0 lets the OS pick a free port. The listener is stopped at once so php can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string router = Path.Combine(Root, "stubs", "setup-server.php");
            Server = Process.Start(new ProcessStartInfo("php", $"-S 127.0.0.1:{Port} -t doc \"{router}\"") { WorkingDirectory = Work, RedirectStandardError = true });
            // Polls up to 50 times, 100 ms apart (about five seconds). If the server never
            // answers, the constructor still returns and the test fails later.
            for (int i = 0; i < 50 && !Connects(); i++) Thread.Sleep(100);
        }

        bool Connects()
        {
            try { using var client = new TcpClient("127.0.0.1", Port); return true; } catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            // Kill(true) ends each whole process tree. Program is null when a test ends before
            // Start.
            foreach (var p in new[] { Program, Server }.Where(p => p != null && !p.HasExited)) p.Kill(true);
            Directory.Delete(Work, true);
        }

        /// <summary>
        /// Archive(7) writes doc/Archive/2_1_7_MarkScan.zip holding readme.txt with the text
        /// "MarkScan build 7", which the tests later read back after extraction.
        /// </summary>
        void Archive(int build)
        {
            using var zip = ZipFile.Open(Path.Combine(Work, "doc", "Archive", $"2_1_{build}_MarkScan.zip"), ZipArchiveMode.Create);
            using var entry = new StreamWriter(zip.CreateEntry("readme.txt").Open());
            entry.Write("MarkScan build " + build);
        }

        void Installed(string fileVersion)
        {
            File.WriteAllText(Path.Combine(Work, "version.cs"), $"[assembly: System.Reflection.AssemblyFileVersion(\"{fileVersion}\")] class P {{ static void Main() {{ }} }}");
            Run("mcs", $"-out:\"{InstallPath}MarkScan2.exe\" version.cs").WaitForExit();
        }

        /// <summary>
        /// TMPDIR sends the program's temp files to Tmp, where the tests look for them, and
        /// MARKSCAN_BASEURL points it at the local server.
        /// </summary>
        Process Run(string file, string args, string folder = null) =>
            Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = folder ?? Work, Environment = { ["TMPDIR"] = Tmp, ["MARKSCAN_BASEURL"] = $"http://127.0.0.1:{Port}/" } });

        void Start(string name, string arg = "", string folder = "")
        {
            // An empty folder gives Work itself. "\\bin\\" becomes a directory with that literal
            // name, since backslash is not a separator on Linux.
            folder = Directory.CreateDirectory(Path.Combine(Work, folder)).FullName;
            foreach (var file in Directory.GetFiles(Build)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            // The exe is copied again under the requested name, overwriting the first copy when
            // the name is MarkScanSetting.exe, because the tests expect different behaviour for
            // each name.
            File.Copy(Path.Combine(Build, "MarkScanSetting.exe"), Path.Combine(folder, name), true);
            Program = Run("mono", $"{name} {arg}", folder);
        }

        static string Window(string name)
        {
            // Lists visible windows every 300 ms for up to 30 seconds and returns the first one
            // whose title equals name exactly. The empty --name pattern matches every title.
            for (var until = DateTime.Now.AddSeconds(30); DateTime.Now < until; Thread.Sleep(300))
            {
                foreach (var id in Xdotool("search --onlyvisible --name \"\"").Split('\n', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Xdotool("getwindowname " + id).TrimEnd('\n') == name) return id;
                }
            }
            throw new TimeoutException("no window " + name);
        }

        /// <summary>
        /// Clicks at (5, 5) inside the first visible window whose title is name.
        /// </summary>
        static void Click(string name) => Xdotool($"mousemove --window {Window(name)} 5 5 click 1");

        static string Xdotool(string args)
        {
            using var p = Process.Start(new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true });
            // Reads the output to its end before waiting, so a full pipe cannot block xdotool.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        void AssertEnds() => Assert.True(Program.WaitForExit(30000), "the program did not end");

        string At(string name) => Path.Combine(Work, name);

        [Fact]
        public void ReleasePreparationMakesAnExeAndAZipPerVersion()
        {
            // Run as MarkScanSetting.exe from a folder named \bin\, the program writes
            // MarkScanSetting2 to MarkScanSetting6 beside itself.
            Start("MarkScanSetting.exe", "", "\\bin\\");
            Click("OK");
            AssertEnds();
            for (int n = 2; n <= 6; n++)
            {
                // "\\bin\\/" is the literal folder name followed by a real separator.
                Assert.True(File.Exists(At($"\\bin\\/MarkScanSetting{n}.exe")));
                using var zip = ZipFile.OpenRead(At($"\\bin\\/MarkScanSetting{n}.zip"));
                // Each zip must hold exactly one entry: the exe with the same number.
                Assert.Equal($"MarkScanSetting{n}.exe", Assert.Single(zip.Entries).FullName);
            }
        }

        [Fact]
        public void AnotherNameIsRefusedAndMakesNothing()
        {
            Start("Setup.exe");
            Window("エラー");
            Click("OK");
            AssertEnds();
            // Only the top level of Work is searched.
            Assert.Empty(Directory.GetFiles(Work, "*.zip"));
        }

        [Fact]
        public void StartWithoutABuildOnTheServerEnds()
        {
            // Archive is not called, so the server has no zip. The program must show an OK window
            // and end after it.
            Start("MarkScanSetting2.exe");
            Click("OK");
            AssertEnds();
        }

        [Fact]
        public void InstallExtractsTheArchiveAndCopiesTheSetup()
        {
            Archive(7);
            Start("MarkScanSetting2.exe");
            Click("実行");
            // Under Mono the install stops at MyCreateShortCut (Windows Script Host through COM); what came before is checked.
            AssertEnds();
            // The extraction created a folder named after the whole Windows install path, and
            // readme.txt sits inside it.
            Assert.Equal("MarkScan build 7", File.ReadAllText(At(InstallPath + "/readme.txt")));
            Assert.True(File.Exists(At(InstallPath + "MarkScanSetting2.exe")));
        }

        [Fact]
        public void UpdateFromTheCommandLineExtractsTheNewBuildIntoTemp()
        {
            Installed("2.1.0.5");
            Archive(7);
            Start("MarkScanSetting2.exe", "/update");
            Click("Yes");
            // The title carries the installed build (from Installed) and the offered build (from
            // Archive).
            Window("アップデート（build:5 => build:7）");
            Click("実行");
            Click("OK");
            AssertEnds();
            // The new build goes into the Temp subfolder of the install path, not over it.
            Assert.Equal("MarkScan build 7", File.ReadAllText(At(InstallPath + "Temp\\/readme.txt")));
        }

        [Fact]
        public void UpdateFromTheCommandLineEndsAtOnceWhenTheNewestIsInstalled()
        {
            Installed("2.1.0.7");
            Archive(7);
            Start("MarkScanSetting2.exe", "/update");
            // No window is clicked here, so the program must end by itself with exit code 0.
            AssertEnds();
            Assert.Equal(0, Program.ExitCode);
        }

        [Fact]
        public void UninstallRemovesTheShortcutsAndWritesTheBatchFile()
        {
            Installed("2.1.0.7");
            Archive(7);
            File.WriteAllText(At("\\MarkScan\\MarkScan2.lnk"), "");
            File.WriteAllText(At("\\MarkScan2.lnk"), "");
            Start("MarkScanSetting2.exe");
            Click("実行");
            Window("情報");
            Click("OK");
            // Under Mono the uninstall stops at starting UnInstallMarkScan.bat; what came before is checked.
            AssertEnds();
            Assert.False(File.Exists(At("\\MarkScan\\MarkScan2.lnk")));
            Assert.False(File.Exists(At("\\MarkScan2.lnk")));
            // The batch file must delete the whole install folder, and the line ends in CRLF.
            Assert.Contains("rmdir /S /Q " + InstallPath + "\r\n", File.ReadAllText(Path.Combine(Tmp, "UnInstallMarkScan.bat")));
            Assert.True(File.Exists(Path.Combine(Tmp, "UnInstallMarkScan.vbs")));
        }

        [Fact]
        public void CancelEndsAndRemovesTheTempFolder()
        {
            Archive(7);
            Start("MarkScanSetting2.exe");
            Window("キャンセル");
            // While the cancel window is open, MarkScanTemp\ already exists under TMPDIR. Clicking
            // cancel must delete it.
            Assert.True(Directory.Exists(Path.Combine(Tmp, "MarkScanTemp\\")));
            Click("キャンセル");
            AssertEnds();
            Assert.False(Directory.Exists(Path.Combine(Tmp, "MarkScanTemp\\")));
        }
    }
}
