/*
 * Builds the help title from the entry assembly's file version and logs a Debug line each time the
 * title is requested. The header text is fixed.
 */
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    public class HelpText : IHelpText
    {
        private readonly IPreMsLogger logger;

        public HelpText(IPreMsLogger logger)
        {
            this.logger = logger;
        }

        public string GetHelpTitle()
        {
            logger.Debug("Show help");
            return "torneTec PreMastersetup version " + new GeneralLogInfos().ProgramFileVersion();
        }

        public string GetHelpHeaderText() => "Usage:";
    }
}
