using System;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Info on standard output, Warn and Error on standard error; Debug and Trace stay off the console
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        public void Log(string level, string message)
        {
            switch (level)
            {
                case "INFO":
                    Console.WriteLine(message);
                    break;
                case "WARN":
                case "ERROR":
                    Console.Error.WriteLine(message);
                    break;
            }
        }
    }
}
