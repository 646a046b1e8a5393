// Stand-in for the torneTec master setup (MasterSetup.exe), which is not part of this repository:
// it writes each argument it received on a line of its own and exits 0.
using System;

namespace torneTec.SetupGen.Stubs
{
    internal static class MasterSetup
    {
        private static int Main(string[] args)
        {
            foreach (var arg in args)
            {
                Console.WriteLine(arg);
            }
            return 0;
        }
    }
}
