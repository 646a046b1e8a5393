/*
 * Appends a report of an unhandled exception to a log file under the user's temp directory, then
 * points the user to that file on standard error. The handler makes sure the log folder exists and
 * opens the log file for appending in UTF-8. It then writes a timestamped header, followed by the
 * message, source and stack trace of the exception and of each inner exception in turn.
 */
using System;
using System.Globalization;
using System.IO;
using torneTec.SetupGen.PreMastersetup.Core.Constants;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Properties;

namespace torneTec.SetupGen.PreMastersetup.SetupCmd.Exceptions
{
    internal static class UnhandledExceptions
    {
        public static void HandleUnknownException(object sender, UnhandledExceptionEventArgs args)
        {
            var exception = (Exception)args.ExceptionObject;

            string tempDir = Path.GetTempPath();
            string tornetecLogDir = Path.Combine(tempDir, DsPreMsConstants.LogFolderName);
            if (!Directory.Exists(tornetecLogDir))
            {
                Directory.CreateDirectory(tornetecLogDir);
            }
            string dsMsLogFile = Path.Combine(tornetecLogDir, DsPreMsConstants.LogFileName);

            // The invariant culture keeps the timestamp format the same whatever culture the
            // thread runs under.
            string headerText = DateTime.Now.ToString(CultureInfo.InvariantCulture) +
                                " ERROR torneTec.PreMastersetup: Execution ended with error";

            // Opening with append set to true keeps entries from earlier runs; the file is created
            // if it does not exist yet.
            using (TextWriter errorMsgFileStream = new StreamWriter(dsMsLogFile, true, System.Text.Encoding.UTF8))
            {

                errorMsgFileStream.WriteLine(headerText);
                // Follows the InnerException chain, so nested causes are logged outermost first,
                // each in the same three-line block.
                while (exception != null)
                {
                    errorMsgFileStream.Write("Error message : ");
                    errorMsgFileStream.WriteLine(exception.Message);
                    errorMsgFileStream.Write("Error source  : ");
                    errorMsgFileStream.WriteLine(exception.Source);
                    errorMsgFileStream.Write("Stack trace   : ");
                    errorMsgFileStream.WriteLine(exception.StackTrace);

                    //Move to the inner exception if present.
                    exception = exception.InnerException;
                }
                errorMsgFileStream.WriteLine();
                errorMsgFileStream.WriteLine("torneTec Setup will be closed.");
                errorMsgFileStream.Close();
            }
            Console.Error.WriteLine(headerText);
            Console.Error.WriteLine(@"See log file """ + dsMsLogFile + @""" for details");
        }
    }
}
