// The start: does the host's part. It starts the app's MainLauncher activity in the host stand-in
// and hands the terminal to the stand-in device until "quit".
using System;
using AndroidHost;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Device device = Device.Launch(typeof(IxteRel.HomeActivity).Assembly);
            device.RunConsole(Console.In, Console.Out);
        }
    }
}
