/*
 * Runs the run, setsdk and term programs as child processes and checks their console text, exit
 * codes and the files they leave. run and setsdk go through Exe.Run, which waits for the exit and
 * returns standard output followed by standard error; term runs under script so it has a terminal,
 * and is fed ESC until it quits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ConsoleProgramTests
    {
        /// <summary>
        /// Four folders above the test binaries, then stubs; it goes first on the child's PATH so a
        /// cmd found there is the one run starts.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(Exe.Dir, "..", "..", "..", "..", "stubs"));

        [Fact]
        public void RunEchoesTheCommandAndTeesItsConsoleIntoTheLog()
        {
            string dir = Exe.Temp();
            Action<ProcessStartInfo> setup = psi =>
            {
                // ':' is the Unix PATH separator; only psi changes, so the test process keeps its
                // own PATH.
                psi.EnvironmentVariables["PATH"] = Stubs + ":" + psi.EnvironmentVariables["PATH"];
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            };
            string output = Exe.Run("run.exe", "-dir " + dir + " -log run.log cmd /c \"echo one; echo two; exit 3\"", dir, setup);

            // Each line the command prints comes back after "--> ", then its exit code, and run
            // exits with that same code, 3.
            Assert.Contains("--> one\n--> two\nExitCode: 3\n", output);
            Assert.Equal(3, Exe.ExitCode);
            string log = File.ReadAllText(Path.Combine(dir, "run.log"));
            // The log opens with the command line as run echoes it, the quotes around the
            // command's words gone.
            Assert.Contains("cmd /c echo one; echo two; exit 3\n--> one\n--> two\nExitCode: 3\n", log);

            // without -dir the log lands in the current folder
            Exe.Run("run.exe", "-log here.log cmd /c \"echo three\"", dir, setup);
            Assert.Contains("--> three\n", File.ReadAllText(Path.Combine(dir, "here.log")));
        }

        [Fact]
        public void RunWithoutCmdWordPrintsUsage()
        {
            string output = Exe.Run("run.exe", "-x y", Exe.Temp());

            Assert.Contains("no valid cmd string\nusage: run args", output);
            Assert.Equal(1, Exe.ExitCode);
        }

        /// <summary>
        /// Makes a folder named CC8051 holding one empty file per marker and runs setsdk inside it.
        /// </summary>
        static string SetSdk(params string[] markers)
        {
            string dir = Path.Combine(Exe.Temp(), "CC8051");
            Directory.CreateDirectory(dir);
            foreach (string marker in markers) File.WriteAllText(Path.Combine(dir, marker), "");
            return Exe.Run("setsdk.exe", "", dir, psi => psi.EnvironmentVariables["MONO_IOMAP"] = "all");
        }

        [Fact]
        public void SetSdkNamesTheOneMarkerOfItsFolder()
        {
            string output = SetSdk("CC8051_v2.sdk");

            // The variable holds the folder's absolute path; the using line names the marker
            // without its .sdk ending.
            Assert.Matches(@"CC8051_SDK=/\S+/CC8051\n", output);
            Assert.Contains("using: CC8051_v2\n", output);
        }

        [Fact]
        public void SetSdkRefusesNoMarkerAndTwoMarkers()
        {
            Assert.Contains("Oops: no sdk file found!", SetSdk());
            Assert.Contains("Oops: no sdk file found!", SetSdk("CC8051_v2.sdk", "CC8051_v3.sdk"));
        }

        [Fact]
        public void TermWaitsForItsPortUntilEsc()
        {
            // script gives term a pseudo-terminal to read keys from: -c runs the command, -e
            // passes its exit code on, -q drops script's own messages, and the typescript goes to
            // /dev/null.
            var psi = new ProcessStartInfo("script", "-qefc \"mono '" + Path.Combine(Exe.Dir, "term.exe") + "' COM9\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            var output = new StringBuilder();
            using (var p = Process.Start(psi))
            {
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                // At most 200 × 100 ms, 20 s, for the prompt.
                for (int i = 0; i < 200 && !output.ToString().Contains("Hit ESC to quit"); i++) Thread.Sleep(100);
                // Still running half a second after the prompt, so term keeps waiting rather than
                // exiting.
                Assert.False(p.WaitForExit(500));
                // ESC is sent until term takes it: one sent before its console is set up is lost.
                for (int i = 0; i < 20 && !p.HasExited; i++)
                {
                    p.StandardInput.Write('\x1b');
                    p.StandardInput.Flush();
                    p.WaitForExit(1000);
                }
                Assert.True(p.HasExited);
                Assert.Equal(0, p.ExitCode);
            }
            Assert.Contains("Waiting for COM9", output.ToString());
        }
    }
}
