/*
 * Builds the help text once, in the constructor, from a HelpText source and a resource string for
 * the command-line variant. ShowHelp then prints the title followed by the body to standard
 * output.
 */
using torneTec.SetupGen.PreMastersetup.Core.Implementation;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;
using System;
using torneTec.SetupGen.PreMastersetup.SetupCmd.Properties;

namespace torneTec.SetupGen.PreMastersetup.SetupCmd.Help
{
    public class PreMsHelp
    {
        
        private string helpText { get; set; }

        private string helpTitle { get; set; }

        private readonly IPreMsLogger logger;
        public PreMsHelp(IPreMsLogger logger)
        {
            this.logger = logger;
            IHelpText helpText = new HelpText(this.logger);
            
            // The two leading newlines separate the title from console output written before the
            // help.
            helpTitle = Environment.NewLine + Environment.NewLine + helpText.GetHelpTitle();
            this.helpText = helpText.GetHelpHeaderText() + Environment.NewLine + Resources.HelpStringCommands_Cmd_Variant + Environment.NewLine + Environment.NewLine;
        }

        public void ShowHelp()
        {
            Console.WriteLine(helpTitle);
            Console.WriteLine(helpText);
        }
    }
}
