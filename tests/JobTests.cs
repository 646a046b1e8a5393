/*
 * End-to-end tests that run the built PreMastersetup.exe under mono as a child process. They
 * capture standard output and standard error together, then check the exit code and the messages.
 * Each test writes the registry state it needs under HKEY_LOCAL_MACHINE. xUnit creates one
 * instance per test and calls Dispose afterwards, which restores the values recorded at
 * construction. RunWithout hides a file beside the program for a single run to force the
 * missing-file paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace torneTec.SetupGen.PreMastersetup.Tests
{
    /// <summary>
    /// Runs the built PreMastersetup.exe as a user does. The tests share the machine's registry, so they run
    /// one after another (one class), and each puts back the registry values it found.
    /// </summary>
    public class JobTests : IDisposable
    {
        private const string RedistKey = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64";
        private const string RebootPendingKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending";

        private static readonly DirectoryInfo TestBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// Climbs four levels from the test output folder and reuses its last two folder names. For
        /// example, &lt;repo&gt;/tests/bin/Debug/net472 maps to &lt;repo&gt;/src/bin/Debug/net472.
        /// </summary>
        private static readonly string ProgramDir = Path.Combine(TestBin.Parent.Parent.Parent.Parent.FullName, "src", "bin", TestBin.Parent.Name, TestBin.Name);

        /// <summary>
        /// Field initializers run once per test instance, so these values are captured before the
        /// test changes anything.
        /// </summary>
        private readonly object redistInstalledBefore = RedistInstalled();
        private readonly bool rebootPendingBefore = Registry.LocalMachine.OpenSubKey(RebootPendingKey) != null;

        public void Dispose()
        {
            // A captured null deletes the value again, so a machine that had no value is left
            // without one.
            SetRedistInstalled(redistInstalledBefore);
            SetRebootPending(rebootPendingBefore);
        }

        [Fact]
        public void VersionPrintsNameVersionAndCopyright()
        {
            var (exitCode, output) = Run("-version");
            Assert.Equal(0, exitCode);
            Assert.Contains("PreMastersetup version 1.0.0", output);
            Assert.Contains("Copyright", output);
        }

        [Fact]
        public void HelpPrintsTheWholeUsage()
        {
            var (exitCode, output) = Run("-help");
            Assert.Equal(0, exitCode);
            Assert.Contains("Usage:", output);
            Assert.Contains("-install_redist  install the missing redistributable", output);
        }

        [Fact]
        public void UnsupportedOperatingSystemStopsUnlessAccepted()
        {
            // The test expects the operating system check to warn on the machine it runs on. The
            // first run must stop there before the redistributable check, and with -accept_os the
            // second run gets past it to the missing runtime.
            SetRedistInstalled(null);
            var (exitCode, output) = Run();
            Assert.Equal(1, exitCode);
            Assert.Contains("is not officially supported", output);
            Assert.DoesNotContain("redistributable", output);

            (exitCode, output) = Run("-accept_os");
            Assert.Contains("Using the '-accept_os' will override this", output);
            Assert.Contains("The redistributable are not installed.", output);
        }

        [Fact]
        public void PendingRestartAborts()
        {
            // The mere existence of the RebootPending key makes IsRestartPending true, and
            // -accept_os carries the run past the OS warning to reach that check.
            SetRebootPending(true);
            var (exitCode, output) = Run("-accept_os");
            Assert.Equal(1, exitCode);
            Assert.Contains("pending restart", output);
            Assert.Contains("Aborting torneTec Setup...", output);
        }

        [Fact]
        public void MissingRedistributableAbortsWithoutInstallParameter()
        {
            SetRedistInstalled(null);
            var (exitCode, output) = Run("-accept_os");
            Assert.Equal(1, exitCode);
            Assert.Contains("can be installed by using '-install_redist'", output);
            Assert.Contains("Aborting torneTec Setup...", output);
        }

        [Fact]
        public void InstallRedistRunsTheInstallerAndAsksForARestart()
        {
            SetRedistInstalled(null);
            // With the installer moved away, InstallMissingRedistributable reports the missing
            // file through RedistInstallError.
            var (exitCode, output) = RunWithout(Path.Combine("Redist", "vc_redist.x64.exe"), "-accept_os", "-install_redist");
            Assert.Equal(1, exitCode);
            Assert.Contains("vc_redist.x64.exe\" is missing", output);

            (exitCode, output) = Run("-accept_os", "-install_redist");
            Assert.Equal(1, exitCode);
            Assert.Contains("must be restarted", output);
            Assert.Equal(1, RedistInstalled());
        }

        [Fact]
        public void MasterSetupGetsTheHandedOnArgumentsAndItsExitCodeIsReturned()
        {
            // Setting Installed to 1 lets the run pass CheckRedistributable and reach the master
            // setup.
            SetRedistInstalled(1);
            // -accept_os and -install_redist are filtered out before the hand-on. "-arguments a b"
            // holds spaces, so Join quotes it and the child receives it as one argument.
            var (exitCode, output) = Run("-accept_os", "-nogui", "-arguments a b", "-install_redist", "-d");
            Assert.Equal(0, exitCode);
            // The stand-in writes one line an argument.
            Assert.Contains(string.Join(Environment.NewLine, "-nogui", "-arguments a b", "-d") + Environment.NewLine, output);
            Assert.Contains("torneTec Setup returns 0", output);

            (exitCode, output) = RunWithout("MasterSetup.exe", "-accept_os");
            Assert.Equal(1, exitCode);
            Assert.Contains("MasterSetup.exe\" was not found", output);
        }

        private static (int ExitCode, string Output) Run(params string[] args)
        {
            // Each argument, the program path included, is wrapped in double quotes so mono
            // receives it as a single argument.
            string arguments = string.Join(" ", new[] { Path.Combine(ProgramDir, "PreMastersetup.exe") }.Concat(args).Select(arg => "\"" + arg + "\""));
            var startInfo = new ProcessStartInfo("mono", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Standard error is read asynchronously while standard output is read to the end.
                // Reading both synchronously could block once the other pipe's buffer fills.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The result is standard output followed by standard error, so assertions cannot
                // rely on the order between the two streams.
                return (process.ExitCode, output + error.Result);
            }
        }

        /// <summary>
        /// Runs the program while the file at <paramref name="relativePath"/> beside it is moved away
        /// </summary>
        private static (int ExitCode, string Output) RunWithout(string relativePath, params string[] args)
        {
            string file = Path.Combine(ProgramDir, relativePath);
            // The file keeps its name plus .away and is moved back in the finally block, even when
            // the run throws.
            File.Move(file, file + ".away");
            try
            {
                return Run(args);
            }
            finally
            {
                File.Move(file + ".away", file);
            }
        }

        private static object RedistInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(RedistKey))
            {
                // Returns null when either the key or the value is missing.
                return key?.GetValue("Installed");
            }
        }

        private static void SetRedistInstalled(object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(RedistKey))
            {
                // Passing false makes DeleteValue ignore an absent value; any other value is
                // written as a DWORD.
                if (value == null) key.DeleteValue("Installed", false);
                else key.SetValue("Installed", value, RegistryValueKind.DWord);
            }
        }

        private static void SetRebootPending(bool pending)
        {
            // The created key's handle is closed at once because only the key's existence matters.
            // Passing false makes the delete ignore a missing key.
            if (pending) Registry.LocalMachine.CreateSubKey(RebootPendingKey).Close();
            else Registry.LocalMachine.DeleteSubKeyTree(RebootPendingKey, false);
        }
    }
}
