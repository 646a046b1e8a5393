namespace torneTec.SetupGen.PreMastersetup.Core.Interfaces
{
    /// <summary>
    /// One log target that <see cref="Implementation.PreMsLogger"/> writes to
    /// </summary>
    public interface ILogger
    {
        /// <param name="level">INFO, WARN, ERROR, DEBUG or TRACE</param>
        /// <param name="message"></param>
        void Log(string level, string message);
    }
}
