// Stand-in for Microsoft's Visual C++ 2015-2022 redistributable installer (vc_redist.x64.exe), which
// cannot run here: it marks the runtime as installed in the registry, as the real installer does, and exits 0.
using Microsoft.Win32;

namespace torneTec.SetupGen.Stubs
{
    internal static class VcRedist
    {
        private static int Main(string[] args)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64"))
            {
                key.SetValue("Installed", 1, RegistryValueKind.DWord);
            }
            return 0;
        }
    }
}
