/*
 * Sends System.Diagnostics trace text to a file, writing a heading with the calling method's name
 * and line number whenever output comes from a different method than before.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Brarobex {
    public class FileWriterTraceListener: TraceListener {
        private StreamWriter fs = null;
        private string lastMethodName;
        public FileWriterTraceListener(string file) {
            fs = new StreamWriter(file);
        }

        /// <summary>
        /// Frame 4 is counted from showMethod itself, so the method found depends on the call depth
        /// through Trace and this listener; the line is 0 without symbols.
        /// </summary>
        private void showMethod() {
            var t = new StackTrace();
            var f = t.GetFrame(4);
            if (f.GetMethod().Name != "StartTrace"
                && f.GetMethod().Name != lastMethodName) {
                fs.WriteLine(Environment.NewLine + "{0}.{1}:", lastMethodName = f.GetMethod().Name, f.GetFileLineNumber());
            }
        }

        public override void Write(string msg) {
            // Any exception, including one from the stack walk, is swallowed and the message is
            // dropped.
            try {
                showMethod();
                fs.Write(msg);
                if (Trace.AutoFlush) fs.Flush();
            } catch {
            }
        }

        public override void WriteLine(string msg) {
            try {
                showMethod();
                fs.WriteLine(msg);
                if (Trace.AutoFlush) fs.Flush();
            } catch {
            }
        }

        public override void Flush() {
            fs.Flush();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) fs.Close();
            base.Dispose(disposing);
        }
   }
}
