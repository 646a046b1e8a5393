using System.Reflection;
using torneTec.SetupGen.PreMastersetup.Core.Interfaces;

namespace torneTec.SetupGen.PreMastersetup.Core.Implementation
{
    /// <summary>
    /// File version and copyright of the entry assembly
    /// </summary>
    public class GeneralLogInfos : IGeneralLogInfos
    {
        /// <summary>
        /// Read once per process from the started executable, not from this library.
        /// </summary>
        private static readonly Assembly Program = Assembly.GetEntryAssembly();

        /// <summary>
        /// Null when the attribute is missing.
        /// </summary>
        public string ProgramFileVersion() => Program.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;

        public string ProgramCopyright() => Program.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
    }
}
