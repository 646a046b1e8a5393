using System.Threading;
using torneTec.SetupGen.PreMastersetup.Core.CmdLine;
using torneTec.SetupGen.PreMastersetup.Core.Enums;
using torneTec.SetupGen.PreMastersetup.Core.Implementation;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Properties;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Help;
using System.Linq;

namespace torneTec.SetupGen.PreMastersetup.SetupCmd
{
    /// <summary>
    /// Console class to handle Premastersetup run with commandline arguments
    /// </summary>
    public class PreMastersetupConsole
    {
        private readonly IPreMsLogger logger;
        private bool SilentMode { get; set; }
        private bool HelpWasCalled { get; set; }
        public bool RestartNow { get; private set; }
        public string FullMasterSetupPath { get; private set; }
        public string MasterSetupArguments { get; private set; }
        private readonly string[] args;

        /// <summary>
        /// bool variable to store if some error happened during redist installation
        /// </summary>
        public bool RedistError { get; private set; }

        /// <summary>
        /// bool variable to store if redist installation requires restart
        /// </summary>
        public bool RedistRequiresRestart { get; private set; }

        /// <summary>
        /// bool variable to store if redist installation was skipped
        /// </summary>
        public bool RedistInstallationSkipped { get; private set; }
        public PreBsCmdLineStates PreBsCmdLineStates { get; private set; }

        /// <summary>
        /// The constructor of the console class
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="args"></param>
        public PreMastersetupConsole(IPreMsLogger logger, string[] args)
        {
            this.args = args;
            // Silent mode is decided only by whether the no-GUI flag is present in the raw
            // arguments, compared exactly.
            SilentMode = args.Contains(CmdLineArgs.NoGuiParam);
            this.logger = logger;
            HelpWasCalled = false;
            RestartNow = false;
            RedistError = false;
            RedistRequiresRestart = false;
        }



        /// <summary>
        /// The main start method of premastersetup
        /// </summary>
        /// <returns></returns>
        public int Run()
        {
            var preMasterCore = new PreMsCore(logger, args)
            {
                NotificationUserFeedbackOsSupportHandlerCallBack = OnUserFeedbackRequestSupportedOs,
                InitializationErrorCallBack = OnErrorMessage,
                HelpParamHandler = OnHelp,
                AskRestartMessageHandler = OnRestartRequest,
                MasterSetupCommandsUpdateHandler = OnMasterSetupCommandsUpdateHandler,
                CommandLineStatesInitializedHandler = OnCommandLineStatesInitialized,
            };

            if (!preMasterCore.StartupCheck())
            {
                return 1;
            }

            // OnRestartRequest always sets RestartNow to false, so this exit is only reached if
            // something else set it to true before StartupCheck returned.
            if (RestartNow)
            {
                return 1;
            }

            // OnHelp sets HelpWasCalled while StartupCheck runs; help ends the run with 0 even
            // though no setup was started.
            if (HelpWasCalled)
            {
                return 0;
            }

            if (preMasterCore.CheckRedistributable(out var redistributableManagement) && redistributableManagement != null)
            {
                // Both callbacks must be attached before the install is started, because they are
                // the only way the wait below gets released.
                redistributableManagement.RedistInstallRestartRequired = OnRedistInstallRestartRequired;
                redistributableManagement.RedistInstallError = OnRedistInstallError;

                logger.Debug("Start AskRedistInstallRequired");
                AskRedistInstallRequiredConsole(redistributableManagement);
                logger.Debug("End AskRedistInstallRequired");

                // Blocks until one of AskRedistInstallRequiredConsole (skip),
                // OnRedistInstallRestartRequired or OnRedistInstallError calls Set. If the
                // background install finishes without calling either callback, this wait never
                // returns.
                autoResetEvent.WaitOne();
            }

            // The order of these checks decides the exit reason that gets logged; all three return
            // 1, so the caller cannot tell them apart by exit code.
            if (RedistInstallationSkipped) return 1;

            if (RedistError)
            {
                logger.Debug("OnRedistInstallError must be triggered");
                return 1;
            }

            if (RedistRequiresRestart)
            {
                logger.Debug("RedistRequiresRestart must be triggered");
                return 1;
            }

            var preMasterSetup = new PreMasterSetup(logger) 
            { 
                MasterSetupErrorCallBack = OnMasterSetupError 
            };
            
            logger.Debug("Perform Master Setup");
            return preMasterSetup.PerformMasterSetup(FullMasterSetupPath, MasterSetupArguments);

           
        }


        private void OnCommandLineStatesInitialized(PreBsCmdLineStates preBsCmdLineStates)
        {
            PreBsCmdLineStates = preBsCmdLineStates;
        }

        private void OnMasterSetupCommandsUpdateHandler(string executableFullPathFileName, string argumentString, string runOnceCommand)
        {
            // runOnceCommand is not stored. A null path here reaches PerformMasterSetup unchanged.
            FullMasterSetupPath = executableFullPathFileName;
            MasterSetupArguments = argumentString;
        }

        /// <summary>
        /// Writes <paramref name="message"/> to the logger as an Error
        /// </summary>
        /// <param name="message"></param>
        private void OnErrorMessage(string message)
        {
            // Errors from the core go only to the logger; nothing is shown interactively.
            OnMessage(message, ResultType.Error, args);
        }

        /// <summary>
        /// Writes <paramref name="message"/> to the logger as an Error
        /// </summary>
        /// <param name="message"></param>
        private void OnMasterSetupError(string message)
        {
            OnMessage(message, ResultType.Error, args);
        }

        /// <summary>
        /// Method to show the help of premastersetup
        /// </summary>
        private void OnHelp()
        {
            var preMsHelp = new PreMsHelp(logger);
            try
            {
                preMsHelp.ShowHelp();
            }
            catch (System.Exception ex)
            {
                logger.Error("Could not show the help text. Reason: " + ex.Message);
                logger.Trace(ex.StackTrace);
                //Do nothing special, if this happens..
            }
            //Only Logging necessary, but exit console.
            HelpWasCalled = true;
        }

        /// <summary>
        /// Method to show all messages from the Core int the console
        /// </summary>
        /// <param name="message"></param>
        /// <param name="resultType"></param>
        /// <param name="args"></param>
        private void OnMessage(string message, ResultType resultType, string[] args)
        {
            switch (resultType)
            {
                case ResultType.Warning:
                    logger.Warn(message);
                    break;
                case ResultType.Error:
                    logger.Error(message);
                    break;
                default:
                    logger.Info(message);
                    break;
            }
        }

        /// <summary>
        /// Event call, if the user wants to install torneTec Setup on an Operatingsystem which is not supported
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private int OnUserFeedbackRequestSupportedOs(string message, ResultType type, string[] args)
        {
            // The return value means 1 = continue on the unsupported OS, 0 = do not. Errors and
            // other types keep 0.
            int ret = 0;
            switch (type)
            {
                case ResultType.Warning:
                    // This checks the field this.args, not the args parameter passed by the core.
                    if (this.args.Contains(CmdLineArgs.AcceptOs))
                    {
                        logger.Warn(message);
                        logger.Info(string.Format(Resources.The_user_wants_to_install_torneTec_Setup_on_an_operating_system_that_is_not_officially_supported, CmdLineArgs.AcceptOs));
                        ret = 1;
                    }
                    else
                    {
                        logger.Error(message);
                        ret = 0;
                    }
                    break;
                case ResultType.Error:
                    logger.Error(message);
                    break;
                default:
                    logger.Info(message);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Event call if a restart is required to continue the installation
        /// </summary>
        /// <param name="restartType">Type of restart</param>
        /// <returns></returns>
        private bool OnRestartRequest(RestartType restartType, out bool retrySetupAfterRestart)
        {
            logger.Debug(nameof(OnRestartRequest));
            // This reset means the warning branch below never runs, so every restart request logs
            // an error and aborts.
            RestartNow = false;
            string resourceText = Resources.PreMastersetupConsole_OnRestartRequest_;
            if (restartType == RestartType.PendingRestartInAdminPrivileges)
            {
                resourceText = Resources.PreMastersetupConsole_Found_a_pending_restart_as_administrator;
            }
            if (RestartNow)
            {
                //Message can be printed by the CORE for admin pending restart!
                if (restartType != RestartType.None)
                {
                    logger.Warn(resourceText);
                }
            }
            else
            {
                if (restartType != RestartType.None)
                {
                    logger.Error(resourceText);
                }
                logger.Info(Resources.Aborting_torneTec_Setup_);
            }
            // The console never asks the core to retry after a restart.
            retrySetupAfterRestart = false;
            return RestartNow;
        }

        /// <summary>
        /// Static and auto-reset, so it is shared by every instance and one Set releases exactly
        /// one WaitOne. A Set that arrives before the wait is not lost, because the event stays
        /// signalled until it is consumed.
        /// </summary>
        private static AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Ask if the user wants to install the missing Redist
        /// </summary>
        /// <param name="redistributableManagement"></param>
        /// <returns></returns>
        private bool AskRedistInstallRequiredConsole(RedistributableManagement redistributableManagement)
        {
            RedistInstallationSkipped = false;
            logger.Debug("OnAskRedistInstallRequired");

            if (args.Contains(CmdLineArgs.InstallRedist))
            {
                logger.Info(string.Format(Resources.The_user_wants_to_install_the_redistributable_by_using_the__0__parameter_, CmdLineArgs.InstallRedist));
                RedistInstallationSkipped = false;
                // Returns right away; the result arrives later on a pool thread through the
                // RedistInstall callbacks.
                CallRedistInstall(redistributableManagement);
            }
            else
            {
                logger.Error(Resources.PreMastersetupConsole_AskRedistInstallRequiredConsole_The_redistributable_are_not_installed_);
                logger.Info(string.Format(Resources.PreMastersetupConsole_AskRedistInstallRequiredConsole_The_missing_redistributable_can_be_installed, CmdLineArgs.InstallRedist));
                logger.Info(Resources.Aborting_torneTec_Setup_);
                RedistInstallationSkipped = true;

            }
            if (RedistInstallationSkipped)
            {
                // On the skip path no install task runs, so the event must be set here or Run
                // would wait forever.
                autoResetEvent.Set();
            }
            return RedistInstallationSkipped;
        }

        /// <summary>
        /// Starts the method 'InstallMissingRedistributable' in a task
        /// </summary>
        /// <param name="redistributableManagement"></param>
        private void CallRedistInstall(RedistributableManagement redistributableManagement)
        {
            // The task is not awaited or observed, so an exception thrown inside it will not reach
            // Run and will not release the wait.
            System.Threading.Tasks.Task.Run(() =>
            {
                redistributableManagement.InstallMissingRedistributable();
                
            });
        }

        /// <summary>
        /// Event called if a Restart to install redist is needed
        /// </summary>
        /// <param name="retry"></param>
        /// <returns></returns>
        private bool OnRedistInstallRestartRequired(out bool retry)
        {
            logger.Debug(nameof(OnRedistInstallRestartRequired));
            RedistRequiresRestart = true;
            RestartNow = false;
            retry = false;
            // Set comes after the flags are written, so Run reads RedistRequiresRestart as true
            // once it wakes up.
            autoResetEvent.Set();
            return false;
        }

        /// <summary>
        /// Event called if a error occurs during redist installation
        /// </summary>
        /// <param name="message"></param>
        private void OnRedistInstallError(string message)
        {
            logger.Debug(nameof(OnRedistInstallError));
            OnErrorMessage(message);
            RedistError = true;

            // Set comes last so RedistError is already true when Run resumes and checks it.
            autoResetEvent.Set();
        }


    }
}
