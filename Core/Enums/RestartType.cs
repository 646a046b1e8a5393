/*
 * Pending-restart kinds, split by whether the process runs as administrator.
 */
namespace torneTec.SetupGen.PreMastersetup.Core.Enums
{
    public enum RestartType
    {
        None,
        PendingRestart,
        PendingRestartInAdminPrivileges
    }
}
