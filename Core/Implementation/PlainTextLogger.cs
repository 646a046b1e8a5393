using System;
using System.Globalization;
using System.IO;
using torneTec.SetupGen.PreMastersetup.Core.Constants;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Appends every level to the log file in the temp folder, the file that the unhandled exception handler writes
    /// </summary>
    public class PlainTextLogger : ILogger
    {
        private readonly string logFile;

        public PlainTextLogger()
        {
            string logDir = Path.Combine(Path.GetTempPath(), DsPreMsConstants.LogFolderName);
            Directory.CreateDirectory(logDir);
            logFile = Path.Combine(logDir, DsPreMsConstants.LogFileName);
        }

        public void Log(string level, string message)
        {
            File.AppendAllText(logFile, DateTime.Now.ToString(CultureInfo.InvariantCulture) + " " + level +
                                        " torneTec.PreMastersetup: " + message + Environment.NewLine);
        }
    }
}
