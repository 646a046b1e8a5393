using System.Collections.Generic;
using System.Linq;

namespace torneTec.SetupGen.PreMastersetup.Core.CmdLine
{
    /// <summary>
    /// The parameters of PreMastersetup itself, compared exactly
    /// </summary>
    public static class CmdLineArgs
    {
        public const string VersionParam = "-version";
        public const string HelpParam = "-help";
        public const string HelpShortParam = "-?";
        public const string NoGuiParam = "-nogui";
        public const string AcceptOs = "-accept_os";
        public const string InstallRedist = "-install_redist";

        /// <summary>
        /// Joins arguments to one command line; an argument that holds a space is put in double quotes
        /// </summary>
        public static string Join(IEnumerable<string> args)
        {
            return string.Join(" ", args.Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg));
        }
    }
}
