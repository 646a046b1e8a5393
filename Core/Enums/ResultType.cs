/*
 * Severity that PreMsCore passes along with a user message.
 */
namespace torneTec.SetupGen.PreMastersetup.Core.Enums
{
    public enum ResultType
    {
        Info,
        Warning,
        Error
    }
}
