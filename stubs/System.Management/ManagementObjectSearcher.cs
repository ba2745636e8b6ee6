// Replacement for WMI's ManagementObjectSearcher, which Mono does not implement. It answers only
// the query the program makes, "SELECT CommandLine FROM Win32_Process WHERE ProcessId = N", from
// /proc/N/cmdline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Yields one object whose "CommandLine" is the process's arguments joined by spaces, an
        /// argument holding a space in double quotes; a process that is gone yields nothing.
        /// </summary>
        public IEnumerable<Dictionary<string, object>> Get()
        {
            string processId = Regex.Match(query, @"ProcessId\s*=\s*(\d+)").Groups[1].Value;
            string commandLine;

            try
            {
                commandLine = File.ReadAllText("/proc/" + processId + "/cmdline");
            }
            catch (IOException)
            {
                yield break;
            }

            IEnumerable<string> args = commandLine.TrimEnd('\0').Split('\0')
                .Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg);
            yield return new Dictionary<string, object> { { "CommandLine", string.Join(" ", args) } };
        }

        public void Dispose()
        {
        }
    }
}
