/*
 * Runs the checks that come before the master setup and reports each outcome through callbacks
 * that the caller must set first. StartupCheck parses the arguments and hands the result out, then
 * checks in order for help, the operating system and a pending restart. When all of these pass, it
 * passes on the master setup path, its arguments and a restart command. It returns true only for
 * help or a full pass. CheckRedistributable is a separate query that hands back an installer
 * object when the runtime is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using torneTec.SetupGen.PreMastersetup.Core.CmdLine;
using torneTec.SetupGen.PreMastersetup.Core.Constants;
using torneTec.SetupGen.PreMastersetup.Core.Enums;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Asks the user about a restart; returns whether to restart now
    /// </summary>
    public delegate bool AskRestartHandler(RestartType restartType, out bool retrySetupAfterRestart);

    /// <summary>
    /// Checks the machine before the master setup is started
    /// </summary>
    public class PreMsCore
    {
        private readonly IPreMsLogger logger;
        private readonly string[] args;

        public PreMsCore(IPreMsLogger logger, string[] args)
        {
            this.logger = logger;
            this.args = args;
        }

        /// <summary>Message, its type and the arguments; returns 1 to go on, 0 to stop</summary>
        public Func<string, ResultType, string[], int> NotificationUserFeedbackOsSupportHandlerCallBack { get; set; }
        public Action<string> InitializationErrorCallBack { get; set; }
        public Action HelpParamHandler { get; set; }
        public AskRestartHandler AskRestartMessageHandler { get; set; }
        /// <summary>Full path of the master setup, its arguments and the command that starts PreMastersetup again</summary>
        public Action<string, string, string> MasterSetupCommandsUpdateHandler { get; set; }
        public Action<PreBsCmdLineStates> CommandLineStatesInitializedHandler { get; set; }

        /// <summary>
        /// Any exception from the checks or from the callbacks ends in InitializationErrorCallBack
        /// and a false result.
        /// </summary>
        public bool StartupCheck()
        {
            try
            {
                var states = new PreBsCmdLineStates(args);
                // The states are handed out before any check, so the caller has them even when
                // help or a failed check ends the run early.
                CommandLineStatesInitializedHandler(states);
                if (states.HelpWasCalled)
                {
                    // Help skips the operating system, restart and command steps, so
                    // MasterSetupCommandsUpdateHandler is not called.
                    HelpParamHandler();
                    return true;
                }

                OperatingSystem os = Environment.OSVersion;
                // Any platform other than Win32NT, or a version below 6.1, only triggers a
                // warning. Versions compare component by component: 6.0 warns, while 6.1 and 10.0
                // pass.
                if (os.Platform != PlatformID.Win32NT || os.Version < new Version(6, 1))
                {
                    string message = $"The operating system {os} is not officially supported.";
                    // The handler gets the full argument list, so it can look for -accept_os
                    // itself. A result of 0 stops the check, and any other value goes on.
                    if (NotificationUserFeedbackOsSupportHandlerCallBack(message, ResultType.Warning, args) == 0)
                    {
                        return false;
                    }
                }

                if (IsRestartPending())
                {
                    logger.Debug("Found a pending restart");
                    // The role check only chooses which restart kind is reported; it does not
                    // change the result.
                    var restartType = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator)
                        ? RestartType.PendingRestartInAdminPrivileges
                        : RestartType.PendingRestart;
                    // The handler's return value and out value are both discarded, so a pending
                    // restart always ends the check with false.
                    AskRestartMessageHandler(restartType, out _);
                    return false;
                }

                string programDir = AppDomain.CurrentDomain.BaseDirectory;
                // The command is this program's path followed by the unfiltered arguments, quoted
                // by Join only when they hold a space. For example, args "-accept_os" and
                // "-arguments a b" give <base>\PreMastersetup.exe -accept_os "-arguments a b".
                string restartCommand = CmdLineArgs.Join(new[] { Path.Combine(programDir, DsPreMsConstants.PreMastersetupFileName) }.Concat(args));
                // Both executables are expected in the program's base directory. The master setup
                // gets the arguments without -accept_os and -install_redist.
                MasterSetupCommandsUpdateHandler(Path.Combine(programDir, DsPreMsConstants.MasterSetupFileName), states.MasterSetupArguments, restartCommand);
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the caller.
                InitializationErrorCallBack(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks whether the Microsoft Visual C++ 2015-2022 runtime (x64) is missing
        /// </summary>
        /// <param name="redistributableManagement">installs the missing runtime, null when it is installed</param>
        /// <returns>true when the runtime is missing</returns>
        public bool CheckRedistributable(out RedistributableManagement redistributableManagement)
        {
            // A missing key counts as a missing runtime, because key?.GetValue then yields null,
            // which does not equal 1.
            using (var key = Registry.LocalMachine.OpenSubKey(DsPreMsConstants.RedistRuntimeKey))
            {
                // Equals compares boxed values, so a DWORD 1 matches, while a string "1", a 0 or
                // an absent value does not.
                if (Equals(key?.GetValue(DsPreMsConstants.RedistInstalledValue), 1))
                {
                    logger.Debug("The redistributable is installed");
                    redistributableManagement = null;
                    return false;
                }
            }
            // A new object is created on each call, and its two callbacks must be set before
            // InstallMissingRedistributable runs.
            redistributableManagement = new RedistributableManagement(logger);
            return true;
        }

        private static bool IsRestartPending()
        {
            using (var sessionManager = Registry.LocalMachine.OpenSubKey(DsPreMsConstants.SessionManagerKey))
            using (var rebootPending = Registry.LocalMachine.OpenSubKey(DsPreMsConstants.RebootPendingKey))
            {
                // When both keys are absent, the result is false.
                return sessionManager?.GetValue(DsPreMsConstants.PendingFileRenameOperationsValue) != null || rebootPending != null;
            }
        }
    }
}
