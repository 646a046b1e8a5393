/*
 * Holds the fixed names the core uses to find and start its executables, to name its log file and
 * to read registry keys under HKEY_LOCAL_MACHINE. PreMsCore builds the master setup path and the
 * restart command from the two file names, RedistributableManagement runs the installer from the
 * Redist folder, and the registry names drive the pending-restart and runtime checks.
 */
namespace torneTec.SetupGen.PreMastersetup.Core.Constants
{
    public static class DsPreMsConstants
    {
        public const string MutexNamePreMasterSetup = "torneTec.SetupGen.PreMastersetup";

        public const string PreMastersetupFileName = "PreMastersetup.exe";
        public const string MasterSetupFileName = "MasterSetup.exe";
        public const string RedistFolderName = "Redist";
        public const string RedistInstallerFileName = "vc_redist.x64.exe";
        /// <summary>
        /// Installer switches for an unattended run that leaves any restart to PreMastersetup.
        /// </summary>
        public const string RedistInstallerArguments = "/install /quiet /norestart";

        /// <summary>Folder below the temp folder, the same that UnhandledExceptions writes to</summary>
        public const string LogFolderName = "torneTecMasterSetup";
        public const string LogFileName = "torneTec_PreMastersetup.log";

        /// <summary>
        /// IsRestartPending counts a restart as pending when this key holds the value below, or
        /// when the RebootPending key merely exists.
        /// </summary>
        public const string SessionManagerKey = @"SYSTEM\CurrentControlSet\Control\Session Manager";
        public const string PendingFileRenameOperationsValue = "PendingFileRenameOperations";
        public const string RebootPendingKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending";

        /// <summary>Microsoft Visual C++ 2015-2022 runtime (x64), under HKEY_LOCAL_MACHINE</summary>
        public const string RedistRuntimeKey = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64";
        /// <summary>
        /// CheckRedistributable treats the runtime as installed only when this value reads back as
        /// the integer 1.
        /// </summary>
        public const string RedistInstalledValue = "Installed";
    }
}
