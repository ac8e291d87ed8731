/*
 * Starts a program built beside the tests under mono in a given folder and returns what it
 * printed, keeping its exit code per thread.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    // Runs a program of the solution under mono, as its README start command does.
    static class Exe
    {
        public static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        // the exit code of this thread's last Run
        [ThreadStatic] public static int ExitCode;

        public static string Temp()
        {
            // A fresh, randomly named folder under the temp path on each call.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Run(string exe, string args, string dir, Action<ProcessStartInfo> setup = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, exe) + "\" " + args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (setup != null) setup(psi);
            using (var p = Process.Start(psi))
            {
                // With stdin closed, any read of input by the program sees its end at once.
                p.StandardInput.Close();
                // Standard error drains in the background while standard output is read, so
                // neither pipe can fill and stall the child.
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                ExitCode = p.ExitCode;
                return output + err.Result;
            }
        }
    }
}
