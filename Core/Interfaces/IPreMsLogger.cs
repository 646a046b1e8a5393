namespace torneTec.SetupGen.PreMastersetup.Core.Interfaces
{
    /// <summary>
    /// The logger of PreMastersetup, one method a level
    /// </summary>
    public interface IPreMsLogger
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Debug(string message);
        void Trace(string message);
    }
}
