/*
 * Passes each level call on to every ILogger in the list, in list order, tagged with the level
 * string that each target switches on. ConsoleLogger reacts only to INFO, WARN and ERROR, while
 * PlainTextLogger writes all five levels.
 */
using System.Collections.Generic;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// Hands each call to every logger
    /// </summary>
    public class PreMsLogger : IPreMsLogger
    {
        private readonly List<ILogger> loggers;

        public PreMsLogger(List<ILogger> loggers)
        {
            // The list is kept by reference, so loggers added to it later also receive calls.
            this.loggers = loggers;
        }

        public void Info(string message) => Log("INFO", message);
        public void Warn(string message) => Log("WARN", message);
        public void Error(string message) => Log("ERROR", message);
        public void Debug(string message) => Log("DEBUG", message);
        public void Trace(string message) => Log("TRACE", message);

        private void Log(string level, string message)
        {
            foreach (var logger in loggers)
            {
                logger.Log(level, message);
            }
        }
    }
}
