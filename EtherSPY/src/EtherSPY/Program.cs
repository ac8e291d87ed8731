/*
 * Starts the application: turns on tracing, adds two console settings, prints a fresh GUID, then
 * hands control to StartForm with the MainForm type.
 */
using System;
using Brarobex;

namespace EtherSPY {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.StartTrace();
            Application.SettingsTable.Add("useConsole", "true");
            Application.SettingsTable.Add("hideConsole", "true");
            System.Console.WriteLine(System.Guid.NewGuid());

            Application.StartForm(typeof(EtherSPY.MainForm));
        }
    }
}
