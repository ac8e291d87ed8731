using System;
using System.Diagnostics;

using System.IO;
using System.Text;


namespace run
{
    /// <summary>
    /// Runs one command line as a child process, echoes its output and this program's own messages
    /// to the console and optionally to a log file, and returns the child's exit code.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Used for both stdout and stderr; an empty line or the null that marks end of stream
        /// prints nothing.
        /// </summary>
        static void ProcessOutputHandler(object sendingProcess,
    DataReceivedEventArgs outLine)
        {
            // Echo the child process output.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                Console.WriteLine("--> " + outLine.Data);
            }
        }


        [STAThread]
        static void Main(string[] args)
        {
            String logfile = "run.log";
            Process p = new Process();

            try
            {
                int i = 0;
                // Options are read left to right until the literal token "cmd"; unknown tokens are
                // skipped, and running past the end reaches the throw and goes to the catch below.
                do
                {
                    if (i >= args.Length)
                        throw new Exception("no valid cmd string");
                    switch (args[i])
                    {
                        case "-log":
                            // Combines with the working directory set so far, so "-dir" only
                            // affects the log path when it comes first; a missing value after
                            // either option throws IndexOutOfRangeException.
                            logfile = Path.Combine(p.StartInfo.WorkingDirectory, args[i + 1]);
                            i += 2;
                            Console.WriteLine("log file: " + logfile);
                            // The logger installs itself as Console.Out, so every later console
                            // line is also written to the file.
                            new ConsoleLogger(logfile);
                            break;
                        case "-dir":
                            Console.WriteLine(args[i + 1]);
                            p.StartInfo.WorkingDirectory = args[i + 1];
                            i += 2;
                            break;
                        default:
                            if (args[i] != "cmd")
                                i++;
                            break;
                    }
                } while (i >= args.Length || args[i] != "cmd");
                // i still points at "cmd", so both fields become "cmd" and the rest is appended:
                // "cmd /c make x" gives FileName "cmd" and Arguments "cmd /c make x".
                p.StartInfo.FileName = p.StartInfo.Arguments = args[i++];

                for (int ii = i; ii < args.Length; ii++)
                {
                    p.StartInfo.Arguments += " " + args[ii];
                }

                // Stream redirection requires shell execution to be off.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;

                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;

                p.OutputDataReceived += new DataReceivedEventHandler(ProcessOutputHandler);
                p.ErrorDataReceived += new DataReceivedEventHandler(ProcessOutputHandler);

                Console.WriteLine(p.StartInfo.WorkingDirectory);

                Console.WriteLine(p.StartInfo.Arguments);
                p.Start();

                // Asynchronous reads start after Start and before WaitForExit so neither pipe
                // fills and blocks the child.
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();
                p.WaitForExit();

                Console.WriteLine("ExitCode: " + p.ExitCode);
                Environment.ExitCode = p.ExitCode;

                p.Close();

            }
            catch (Exception exception)
            {
                Console.WriteLine(p.StartInfo.WorkingDirectory);
                Console.WriteLine(p.StartInfo.Arguments);

                Console.WriteLine(exception.Message);
                Console.WriteLine("usage: run args");
                // Any parse or start failure ends with exit code 1.
                Environment.ExitCode = 1;
            }
        }
    }

    /// <summary>
    /// Tee writer: the base TextWriter routes its other Write overloads through Write(char), so
    /// overriding that one method copies all output.
    /// </summary>
    class ConsoleLogger : TextWriter
    {
        TextWriter oldOut;
        StreamWriter outStream = null;

        public ConsoleLogger(StreamWriter fs)
        {
            outStream = fs;
            oldOut = Console.Out;
            Console.SetOut(this);
        }

        public ConsoleLogger(String file)
        {
            // FileMode.Create truncates an existing log; FileShare.ReadWrite lets other processes
            // open it while this one writes.
            outStream = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));

            oldOut = Console.Out;
            Console.SetOut(this);
        }

        public override Encoding Encoding
        {
            get
            { return oldOut.Encoding; }
        }

        public override void Write(char value)
        {
            oldOut.Write(value);
            outStream.Write(value);
            // Flushing at each newline keeps the log current while the child runs.
            if (value == '\n') outStream.Flush();
        }
    }

}
