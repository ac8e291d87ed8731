using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Brarobex {
    public static class Application {
        public static Dictionary<string, string> SettingsTable = new Dictionary<string, string>();

        [DllImport("kernel32.dll")]
        static extern bool AllocConsole();
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Traces into a file named after the program, beside it, flushing every write.
        /// </summary>
        public static void StartTrace() {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(AppDomain.CurrentDomain.FriendlyName, ".trace"));
            Trace.Listeners.Add(new FileWriterTraceListener(file));
            Trace.AutoFlush = true;
            Trace.WriteLine(DateTime.Now + ": " + Path.GetFileName(file) + " started");
        }

        /// <summary>
        /// useConsole gives the program a console window, and hideConsole hides it; both calls are
        /// Windows', and where the OS lacks them they fail quietly.
        /// </summary>
        public static void StartForm(Type form) {
            string value;
            try {
                if (SettingsTable.TryGetValue("useConsole", out value) && value == "true") AllocConsole();
                if (SettingsTable.TryGetValue("hideConsole", out value) && value == "true") ShowWindow(GetConsoleWindow(), 0);
            } catch (Exception) {
            }
            System.Windows.Forms.Application.Run((System.Windows.Forms.Form)Activator.CreateInstance(form));
        }
    }
}
