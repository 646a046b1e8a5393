using System.Linq;

namespace torneTec.SetupGen.PreMastersetup.Core.CmdLine
{
    /// <summary>
    /// What the core parsed from the command line of PreMastersetup
    /// </summary>
    public class PreBsCmdLineStates
    {
        public PreBsCmdLineStates(string[] args)
        {
            HelpWasCalled = args.Contains(CmdLineArgs.HelpParam) || args.Contains(CmdLineArgs.HelpShortParam);
            // The parameters that only PreMastersetup knows are not handed on.
            MasterSetupArguments = CmdLineArgs.Join(args.Where(arg => arg != CmdLineArgs.AcceptOs && arg != CmdLineArgs.InstallRedist));
        }

        public bool HelpWasCalled { get; }

        /// <summary>
        /// The argument string handed on to the master setup
        /// </summary>
        public string MasterSetupArguments { get; }
    }
}
