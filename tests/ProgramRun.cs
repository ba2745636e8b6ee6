using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace PixelPointInterface.Tests
{
    /// <summary>
    /// The program started under mono as its callers start it; its output is read line by line,
    /// never to end of stream, since a POS application it starts inherits that stream.
    /// </summary>
    sealed class ProgramRun : IDisposable
    {
        public static readonly string Root = findRoot(AppContext.BaseDirectory);

        public static readonly string PosPath = Path.Combine(Root, "stubs", "PixelPointPOS", "bin", "Debug", "net10.0", "PixelPointPOS.exe");

        public readonly Process Process;

        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public ProgramRun(string delayMs, params string[] args)
        {
            var startInfo = new ProcessStartInfo("mono") { RedirectStandardInput = true, RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(Path.Combine(Root, "src", "bin", "Debug", "net48", "PixelPointInterface.exe"));
            foreach (string arg in args)
            {
                startInfo.ArgumentList.Add(arg);
            }
            if (delayMs != null)
            {
                startInfo.Environment["PIXELPOINT_STUB_DELAY_MS"] = delayMs;
            }
            Process = Process.Start(startInfo);
            new Thread(() =>
            {
                string line;
                while ((line = Process.StandardOutput.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }) { IsBackground = true }.Start();
        }

        public void Send(string line)
        {
            Process.StandardInput.WriteLine(line);
            Process.StandardInput.Flush();
        }

        /// <summary>
        /// The next line that starts with prefix, parsed; the lines before it are skipped.
        /// </summary>
        public JsonElement Read(string prefix = "{\"sequenceId\"")
        {
            string line;
            do
            {
                Assert.True(lines.TryTake(out line, TimeSpan.FromSeconds(30)), "no line starting with " + prefix);
            }
            while (!line.StartsWith(prefix));
            return JsonDocument.Parse(line).RootElement;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
        }

        /// <summary>
        /// Ids of the running POS stand-ins whose command line is the stand-in's path and the
        /// station id.
        /// </summary>
        public static List<int> PosFor(string stationId)
        {
            var ids = new List<int>();
            foreach (string directory in Directory.GetDirectories("/proc"))
            {
                try
                {
                    string[] args = File.ReadAllText(Path.Combine(directory, "cmdline")).Split('\0');
                    if (args.Length > 1 && args[0] == PosPath && args[1] == stationId)
                    {
                        ids.Add(int.Parse(Path.GetFileName(directory)));
                    }
                }
                catch (IOException)
                {
                }
            }
            return ids;
        }

        public static void KillPos(string stationId)
        {
            foreach (int id in PosFor(stationId))
            {
                Process.GetProcessById(id).Kill();
            }
        }

        private static string findRoot(string directory)
        {
            return File.Exists(Path.Combine(directory, "PixelPointInterface.slnx")) ? directory : findRoot(Path.GetDirectoryName(directory.TrimEnd('/')));
        }
    }

    /// <summary>
    /// A POS stand-in running for one station while a test class runs, so that the program's
    /// start finds it and waits for nothing.
    /// </summary>
    public sealed class PosRunning : IDisposable
    {
        public const string StationId = "31";

        public PosRunning()
        {
            Process.Start(ProgramRun.PosPath, StationId);
        }

        public void Dispose()
        {
            ProgramRun.KillPos(StationId);
        }
    }
}
