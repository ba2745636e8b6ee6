/*
 * Entry point. It reads optional positional arguments (executable path, station id, kill flag),
 * makes sure the process is running, then serves JSON requests from standard input.
 */
using System;

namespace PixelPointInterface
{
    class Program
    {
        static void Main(string[] args)
        {
            string eoiPath = @"C:\pixelpos\PixelPointPOS.exe";
            int eoiStationId = 2;
            Boolean killEoi = false;
            
            if (args.Length > 0)
            {
                eoiPath = args[0];
            }

            if (args.Length > 1)
            {
                try
                {
                    // A non-numeric id keeps the default 2, and an unparsable flag below keeps
                    // killEoi false.
                    eoiStationId = int.Parse(args[1]);
                }
                catch { }
            }

            if (args.Length > 2)
            {
                try
                {
                    killEoi = bool.Parse(args[2]);
                }
                catch { }
            }

            EOIUtils.EnsureEOIisRunning(eoiPath, eoiStationId, killEoi);
            Interpreter.readFromConsoleInput();
        }
    }
}
