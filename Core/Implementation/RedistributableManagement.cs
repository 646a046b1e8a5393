/*
 * Runs the runtime installer from the Redist folder beside the program, then reports through one
 * of two callbacks. A missing file, a failed start and a bad exit code all become a message for
 * RedistInstallError. Success logs two Info lines and calls RedistInstallRestartRequired. Both
 * callbacks must be set before InstallMissingRedistributable, and PreMsCore.CheckRedistributable
 * creates this object only when the runtime is missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using torneTec.SetupGen.PreMastersetup.Core.Constants;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Called when the installed redistributable needs a restart; returns whether to restart now
    /// </summary>
    public delegate bool RedistInstallRestartRequiredHandler(out bool retry);

    /// <summary>
    /// Installs the missing Microsoft Visual C++ 2015-2022 runtime (x64)
    /// </summary>
    public class RedistributableManagement
    {
        private readonly IPreMsLogger logger;

        public RedistributableManagement(IPreMsLogger logger)
        {
            this.logger = logger;
        }

        public RedistInstallRestartRequiredHandler RedistInstallRestartRequired { get; set; }
        public Action<string> RedistInstallError { get; set; }

        /// <summary>
        /// Runs the installer and waits for it. Ends in exactly one of the two callbacks and never throws.
        /// </summary>
        public void InstallMissingRedistributable()
        {
            // The path comes from the base directory, e.g. <base>\Redist\vc_redist.x64.exe, so the
            // current working directory plays no part.
            string installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DsPreMsConstants.RedistFolderName, DsPreMsConstants.RedistInstallerFileName);
            // Each branch assigns this; null after the try means the install succeeded.
            string error;
            try
            {
                if (!File.Exists(installer))
                {
                    error = $"The installer of the redistributable \"{installer}\" is missing.";
                }
                else
                {
                    logger.Info($"Installing the redistributable: {installer} {DsPreMsConstants.RedistInstallerArguments}");
                    using (var process = Process.Start(new ProcessStartInfo(installer, DsPreMsConstants.RedistInstallerArguments) { UseShellExecute = false }))
                    {
                        // Waiting is required because the exit code decides the outcome. Exit
                        // codes 0 and 3010 count as success, while any other, e.g. 1, becomes an
                        // error message.
                        process.WaitForExit();
                        // 3010: installed, a restart is required
                        error = process.ExitCode == 0 || process.ExitCode == 3010
                            ? null
                            : $"The installer of the redistributable \"{installer}\" ended with exit code {process.ExitCode}.";
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch also covers a throw from Process.Start, from WaitForExit or from the
                // logger, so every failure ends up in RedistInstallError.
                error = $"The installer of the redistributable \"{installer}\" could not be started: {ex.Message}";
            }

            if (error != null)
            {
                RedistInstallError(error);
                return;
            }
            logger.Info("The redistributable was installed.");
            logger.Info("The computer must be restarted before the torneTec Setup goes on.");
            // The handler's return value and out value are discarded here; the handler itself
            // carries out whatever follows the required restart.
            RedistInstallRestartRequired(out _);
        }
    }
}
