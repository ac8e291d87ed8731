/*
 * Wraps a Mutex; Post must run on the thread that called Wait.
 */
using System.Threading;

namespace Brarobex {
    class SimpleMutex {
        private Mutex mux = new Mutex();
        public SimpleMutex() { }
        public void Wait() { mux.WaitOne(); }
        public void Post() { mux.ReleaseMutex(); }
    }
}
