/*
 * Finds the single marker file matching the working folder's name plus ".sdk" and stores that
 * folder in a per-user environment variable named after it. The variable is rewritten only when
 * its value differs. The code then prints the marker's base name and appends a line to a log file
 * if that file exists. Any failure is printed, and the program then waits for a key.
 */
using System;
using System.IO;

namespace setsdk
{
    class Program
    {
        static void Main(string[] args)
        {
            FileInfo fi;
            string currentPathName = Environment.CurrentDirectory;
            // Takes only the last segment of the working directory, e.g. "C:\\Tools\\CC8051" gives
            // "CC8051"; the marker search pattern is built from it before any renaming below.
            string currentPathOnly = currentPathName.Substring(currentPathName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // For "CC8051" the pattern is "CC8051*.sdk", built before the suffix is added.
            string sdkPattern = currentPathOnly + "*.sdk";
            string logFileName = "E:\\Projects\\Brarobex\\setsdk\\sdk.log";
            // Only CC8051 is renamed, so its variable becomes CC8051_SDK; any other folder name is
            // used unchanged.
            switch (currentPathOnly)
            {
                case "CC8051":
                    currentPathOnly += "_SDK";
                    break;
            }
            Console.WriteLine("setsdk v2");
            try
            {
                var fileList = Directory.GetFiles(currentPathName, sdkPattern, SearchOption.TopDirectoryOnly);
                // Zero or several matching marker files are both treated as failure and end up at
                // the catch with the no-sdk-file message.
                if (fileList.Length != 1)
                {
                    throw new Exception("no sdk file found!");
                }
                fi = new FileInfo(fileList[0]);
                Console.WriteLine(currentPathOnly + "=" + currentPathName);
                currentPathName = currentPathName.Replace('/', '\\');
                // Compares with the stored user-level value, so the persistent variable is written
                // only when it differs.
                if (fi.Directory.FullName != Environment.GetEnvironmentVariable(currentPathOnly, EnvironmentVariableTarget.User))
                {
                    Environment.SetEnvironmentVariable(currentPathOnly, fi.Directory.FullName, EnvironmentVariableTarget.User);
                }
                // For "CC8051_v3.sdk" this prints "CC8051_v3".
                Console.WriteLine("using: " + fi.Name.Remove(fi.Name.IndexOf(fi.Extension)));
                Directory.SetCurrentDirectory(currentPathName);
                // Logging
                if (File.Exists(logFileName))
                {
                    // Append mode adds to the log, which the File.Exists check requires to exist
                    // already.
                    StreamWriter writer = new StreamWriter(logFileName, true);
                    writer.Write(DateTime.Now + ": ");
                    writer.Write(currentPathOnly + "=" + fi.Directory);
                    writer.Write(" - " + fi.Name.Substring(0, fi.Name.IndexOf(".sdk", StringComparison.OrdinalIgnoreCase)));
                    writer.WriteLine();
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Oops: " + e.Message);
            };
            Console.Write("Press any key to continue...");
            Console.ReadKey(true);
        }
    }
}
