// Stand-in for the RFSG driver's record of open sessions: one line per session held open on a
// resource, "process id, token, resource, client name" separated by tabs, in a file that the
// native stand-in of niRFSG_GetOpenSessionsInformation reads, so other processes see it too.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace NationalInstruments.ModularInstruments.NIRfsg
{
    internal static class OpenSessionsRegistry
    {
        private static readonly object _lock = new object();

        private static string FilePath =>
            Environment.GetEnvironmentVariable("NIRFSG_OPEN_SESSIONS_FILE") ?? "/tmp/niRFSG_open_sessions";

        public static string Add(string resourceName, string clientName)
        {
            var token = Guid.NewGuid().ToString("N");
            var line = string.Join("\t", Process.GetCurrentProcess().Id, token, resourceName, clientName);
            Rewrite(lines => lines.Where(IsHeldByLiveProcess).Concat(new[] { line }).ToArray());
            return token;
        }

        public static void Remove(string token)
        {
            Rewrite(lines => lines.Where(line => line.Split('\t')[1] != token).ToArray());
        }

        public static bool HasOpenSession(string resourceName)
        {
            lock (_lock)
            {
                return ReadLines().Any(line => line.Split('\t')[2] == resourceName && IsHeldByLiveProcess(line));
            }
        }

        private static void Rewrite(Func<string[], string[]> change)
        {
            lock (_lock)
            {
                File.WriteAllLines(FilePath, change(ReadLines()));
            }
        }

        private static string[] ReadLines()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Where(line => line.Split('\t').Length == 4).ToArray() : new string[0];
        }

        private static bool IsHeldByLiveProcess(string line)
        {
            try
            {
                return !Process.GetProcessById(int.Parse(line.Split('\t')[0])).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
