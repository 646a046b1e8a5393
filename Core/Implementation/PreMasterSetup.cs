/*
 * Launches the master setup as a child process without the shell, waits for it to end and returns
 * its exit code. A null path or a missing file is reported through MasterSetupErrorCallBack, which
 * must be set before the call, and yields 1 without starting anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Starts the master setup
    /// </summary>
    public class PreMasterSetup
    {
        private readonly IPreMsLogger logger;

        public PreMasterSetup(IPreMsLogger logger)
        {
            this.logger = logger;
        }

        public Action<string> MasterSetupErrorCallBack { get; set; }

        /// <returns>the exit code of the master setup, 1 when it can't be found</returns>
        public int PerformMasterSetup(string masterSetupPath, string arguments)
        {
            if (masterSetupPath == null || !File.Exists(masterSetupPath))
            {
                MasterSetupErrorCallBack($"The master setup \"{masterSetupPath}\" was not found.");
                return 1;
            }
            logger.Info($"Starting {masterSetupPath} {arguments}");
            // With UseShellExecute off, the file is started directly and inherits this process's
            // console, so the master setup's output appears alongside PreMastersetup's.
            using (var process = Process.Start(new ProcessStartInfo(masterSetupPath, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                logger.Info($"The master setup ended with exit code {process.ExitCode}");
                return process.ExitCode;
            }
        }
    }
}
