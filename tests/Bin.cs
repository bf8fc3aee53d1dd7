/*
 * Finds the folder that holds PDFEditor.sln above the test's base directory, then runs the
 * programs in its bin folder under mono. Each program gets one environment variable that is set
 * for that child process only, and it is waited on for up to a minute.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace PDFEditor.Tests
{
    /// <summary>The root bin/ folder that a user runs from, and a way to start its programs under Mono.</summary>
    static class Bin
    {
        public static readonly string Root = FindRoot();

        public static string Dir => Path.Combine(Root, "bin");

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder at a time. The trailing separator is trimmed first so that
            // GetDirectoryName gives the parent and not the same folder.
            while (!File.Exists(Path.Combine(dir, "PDFEditor.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static int Run(string exe, string arguments, string envName, string envValue)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = Dir,
            };
            info.EnvironmentVariables[envName] = envValue;
            using (Process process = Process.Start(info))
            {
                // 60000 ms is one minute. A program still running then is killed, and the run
                // fails with a TimeoutException carrying the program's name.
                if (!process.WaitForExit(60000)) { process.Kill(); throw new TimeoutException(exe); }
                return process.ExitCode;
            }
        }
    }
}
