/*
 * Entry point of the console setup. It registers the unhandled-exception handler, fixes culture
 * and output encoding, and creates a logger that writes both to plain text and to the console. It
 * then either prints version information or runs the setup once. A named mutex stops a second
 * concurrent instance, and the run's exit code is printed and returned.
 */
using torneTec.SetupGen.PreMastersetup.Core.Constants;
using torneTec.SetupGen.PreMastersetup.Core.Implementation;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Exceptions;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using torneTec.SetupGen.PreMastersetup.Core.CmdLine;

namespace torneTec.SetupGen.PreMastersetup.SetupCmd
{

    internal static class ProgramConsole
    {
        private static IPreMsLogger _logger;
        private static Mutex _mutex;

        private static int appExitCode;

        /// <summary>
        /// The main starting point for premastersetup
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static int Main(string[] args)
        {
            appExitCode = 0;
            // first set up a handler that reports any unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptions.HandleUnknownException;

            // Both cultures are fixed to en-US, so formatting and resource lookup do not follow
            // the machine's settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);

            Console.OutputEncoding = System.Text.Encoding.UTF8;

            _logger = new PreMsLogger(new List<ILogger> { new PlainTextLogger(), new ConsoleLogger() });

            IGeneralLogInfos generalLogInfos = new GeneralLogInfos();
            // The version parameter returns 0 before the start banner is logged and before the
            // mutex is taken.
            if (args.Contains(CmdLineArgs.VersionParam))
            {
                Console.WriteLine(Resources.Tornetec + " " + Resources.Name_PreMastersetup + " version " + generalLogInfos.ProgramFileVersion());
                Console.WriteLine(generalLogInfos.ProgramCopyright());
                return 0;
            }
            _logger.Info($"--------------- Starting {Resources.Name_PreMastersetup}  ---------------");
            _logger.Info($"{Resources.Tornetec} {Resources.Name_PreMastersetup} version {generalLogInfos.ProgramFileVersion()}");

            // With initiallyOwned true, the calling thread gets ownership only if this call
            // created the mutex. When another process already holds the name, onlyInstance is
            // false and the run ends with 1.
            _mutex = new Mutex(true, DsPreMsConstants.MutexNamePreMasterSetup, out var onlyInstance);
            if (!onlyInstance)
            {

                _logger.Error(Resources.ProgramConsole_Main_PreMastersetup_is_already_running_);

                return 1;
            }

            var preMastersetupConsole = new PreMastersetupConsole(_logger, args);
            appExitCode = preMastersetupConsole.Run();
            _logger.Debug($"Exit App: {appExitCode}");
            //Write to console, that tornetec Setup returns
            if (appExitCode == 0)
                Console.WriteLine($"{Resources.Tornetec_Setup} returns {appExitCode}");
            else Console.Error.WriteLine($"{Resources.Tornetec_Setup} returns {appExitCode}");

            // Releasing ownership lets a new instance start once this one finishes.
            if (onlyInstance)
            {
                _mutex.ReleaseMutex();
            }
            return appExitCode;
        }


    }

}
