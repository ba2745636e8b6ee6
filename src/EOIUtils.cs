/*
 * Makes sure the executable at a given path is running for one station id, and starts it when no
 * process with the same name has that id among its arguments. EnsureEOIisRunning resolves the path
 * and calls isEOIRunning. That method reads each candidate's command line over WMI through
 * GetCommandLine and splits it with SplitCommandLine, a quote-aware use of Split. Status and
 * errors go to standard output as single JSON lines, the same channel used for responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Management;
using System.IO;

namespace PixelPointInterface
{
    public static class EOIUtils
    {
        /// <summary>
        /// Lazily yields the text between characters the predicate accepts, and drops those
        /// characters. The last piece is always yielded, so "a  b" split on spaces gives "a", "",
        /// "b". The predicate sees each character once, left to right.
        /// </summary>
        private static IEnumerable<string> Split(this string str, Func<char, bool> controller)
        {
            int nextPiece = 0;

            for (int c = 0; c < str.Length; c++)
            {
                if (controller(str[c]))
                {
                    yield return str.Substring(nextPiece, c - nextPiece);
                    nextPiece = c + 1;
                }
            }

            yield return str.Substring(nextPiece);
        }

        /// <summary>
        /// Strips one quote pair only when both ends are the quote, so a lone quote or an unclosed
        /// "x stays unchanged.
        /// </summary>
        private static string TrimMatchingQuotes(this string input, char quote)
        {
            if ((input.Length >= 2) &&
                (input[0] == quote) && (input[input.Length - 1] == quote))
                return input.Substring(1, input.Length - 2);

            return input;
        }

        /// <summary>
        /// Spaces inside double quotes don't split, because the predicate flips the captured
        /// inQuotes flag at each quote; this relies on Split visiting characters in order.
        /// C:\a\app.exe "my file" 2 gives the path, my file and 2, and empty pieces from repeated
        /// spaces are dropped.
        /// </summary>
        private static IEnumerable<string> SplitCommandLine(string commandLine)
        {
            bool inQuotes = false;

            return commandLine.Split(c =>
                {
                    if (c == '\"')
                        inQuotes = !inQuotes;

                    return !inQuotes && c == ' ';
                })
                .Select(arg => arg.Trim().TrimMatchingQuotes('\"'))
                .Where(arg => !string.IsNullOrEmpty(arg));
        }

        /// <summary>
        /// Joins the CommandLine values that WMI returns for this ProcessId; a null value appends
        /// nothing, which leaves no arguments.
        /// </summary>
        private static IEnumerable<string> GetCommandLine(this Process process)
        {
            var commandLine = new StringBuilder();

            using (var searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
            {
                foreach (var @object in searcher.Get())
                {
                    commandLine.Append(@object["CommandLine"]);
                }
            }

            return SplitCommandLine(commandLine.ToString());
        }

        /// <summary>
        /// A process counts as this station's only if some argument equals the station id exactly.
        /// When killEoi is set, the first match is killed and false is returned, so the caller
        /// starts a fresh one; when the kill fails, true is returned, so none is started beside it.
        /// </summary>
        private static Boolean isEOIRunning(FileInfo fileInfo, int eoiStationId, Boolean killEoi)
        {
            string processName = Path.GetFileNameWithoutExtension(fileInfo.Name); // pixelpointpos

            foreach (Process process in Process.GetProcessesByName(processName))
            {
                List<string> args = process.GetCommandLine().ToList();

                for (int i=0; i < args.Count; i++)
                {
                    // The argument must match the text exactly, at any position in the list: for
                    // station 2, "2" matches but "02" or "12" does not.
                    if(args[i] == eoiStationId.ToString())
                    {
                        if (killEoi)
                        {
                            Console.WriteLine("{\"info\":\"Kill EOI requested. EOI(" + process.Id + ") will be killed.\"}");

                            try
                            {
                                // try to kill
                                process.Kill();
                            }
                            catch (Exception e)
                            {
                                // permission issue
                                Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new Error(e.ToString())));
                                return true;
                            }

                            return false;
                        }
    
                        return true;
                    }
                }
                
            }

            return false;
        }

        public static void EnsureEOIisRunning(string eoiPath, int eoiStationId, Boolean killEoi)
        {

            try
            {
                FileInfo fileInfo = null;

                try
                {
                    fileInfo = new FileInfo(eoiPath);
                }
                catch (Exception)
                {
                    // Only a path that the FileInfo constructor rejects falls back to the default;
                    // a well-formed path to a missing file is kept.
                    Console.WriteLine("{\"info\":\"eoiPath (" + eoiPath + ") could not be parsed. Using default.\"}");
                    fileInfo = new FileInfo(@"C:\pixelpos\PixelPointPOS.exe");
                }

                string directoryName = fileInfo.DirectoryName;

                // At most two passes. A pass that finds the process breaks out before sleeping;
                // otherwise it starts one and waits, and the second pass rechecks and starts again
                // only if none appeared.
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        if (isEOIRunning(fileInfo, eoiStationId, killEoi))
                        {
                            break;
                        }

                        Console.WriteLine("{\"info\":\"EOI is not running. Starting.\"}");

                        Process process = new Process();

                        // Passing the station id as the sole argument is what lets isEOIRunning
                        // recognise this instance later.
                        process.StartInfo.Arguments = eoiStationId.ToString();
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        process.StartInfo.WorkingDirectory = directoryName;
                        process.StartInfo.FileName = fileInfo.FullName;

                        process.Start();

                        // Cleared only after a successful start, so the second pass cannot kill
                        // the instance just launched.
                        killEoi = false;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new Error(e.ToString())));
                    }

                    Thread.Sleep(5000); // self-update could occur - EOI isn't in working dir, wait for it to re-appear
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new Error(e.ToString())));
            }
        }
    }

}
