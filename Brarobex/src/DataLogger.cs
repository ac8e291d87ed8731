using System;
using System.IO;

namespace Brarobex {
    public class DataLogger {
        public static string FilePath = "";
        public static string FilePrefix = "";
        public static string FileHeader = null;
        public static string DataHeader = "-- undefined data header --";
        private static string TimeHeader = "Day, Hour, Min, Sec, Millisecond, TotalMs, ID, ";
        private static SimpleMutex mutex = new SimpleMutex();
        private static String fileName;
        public static String FileName { get { return fileName; } }
        private static DateTime fileTime;
        public static DateTime FileTime { get { return fileTime; } }
        private static StreamWriter wrfile = null;

        public enum State {
            Started,
            Stopped
        }

        private static void newFile(DateTime now) {
            try {
                mutex.Wait();

                if (wrfile != null) {
                    wrfile.Close();
                    wrfile = null;
                }
                if (!Directory.Exists(FilePath)) {
                    Directory.CreateDirectory(FilePath);
                }
                // Names look like prefix2024-45-13_0.csv, from year, day of year and hour;
                // FilePath is joined as text, so it must end with a separator.
                fileName = FilePath + FilePrefix + now.Year + "-" + now.DayOfYear + "-" + now.Hour + "_";
                int i = 0;
                while (i < 10000) {
                    if (!File.Exists(fileName + i + ".csv")) break;
                    ++i;
                }
                // If suffixes 0 to 9999 all exist, no file is opened and the previous writer has
                // already been closed, leaving wrfile null, so BeginSample throws.
                if (i == 10000) {
                    mutex.Post();
                    return;
                }
                fileTime = now;
                fileName = fileName + i + ".csv";
                wrfile = new StreamWriter(fileName);
                if (FileHeader != null) {
                    wrfile.WriteLine(FileHeader);
                }
                wrfile.Write(TimeHeader);
                wrfile.Write(DataHeader);
                wrfile.AutoFlush = true;
                FileInfo fi = new FileInfo(fileName);
                Console.Write(fi.FullName + " opened\n");
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
            mutex.Post();
        }

        /// <summary>
        /// Holds the mutex on return; the caller must call EndSample once, or other threads block.
        /// Throws, without the mutex, when no log file can be opened.
        /// </summary>
        public static void BeginSample(DateTime now) {
            mutex.Wait();
            // A new file starts when none is open, or at minute zero when the open file was begun
            // in a different hour; this gives one file per hour without reopening for every
            // sample in that minute.
            if (wrfile == null || (now.Minute == 0 && now.Hour != fileTime.Hour)) {
                // newFile waits on the mutex again while this thread already holds it; this works
                // only because a Mutex is reentrant for its owning thread.
                newFile(now);
            }
            if (wrfile == null) {
                mutex.Post();
                throw new IOException("no log file open in " + FilePath);
            }
            wrfile.Write(Environment.NewLine);
            wrfile.Write(now.DayOfYear + ", ");
            wrfile.Write(now.Hour + ", ");
            wrfile.Write(now.Minute + ", ");
            wrfile.Write(now.Second + ", ");
            wrfile.Write(now.Millisecond + ", ");
            // Milliseconds since midnight, for example 13:00:01.5 gives 46801500.
            wrfile.Write(now.TimeOfDay.TotalMilliseconds + ", ");
        }

        public static void BeginSample(DateTime now, int channel) {
            BeginSample(now);
            wrfile.Write(channel + ", ");
        }

        public static void BeginSample(int channel) {
            BeginSample(DateTime.Now, channel);
        }

        /// <summary>
        /// Call only between BeginSample and EndSample, while the mutex is held and a file is open.
        /// </summary>
        public static void WriteValue(object o) {
            wrfile.Write(o.ToString() + ", ");
        }

        public static void EndSample() {
            mutex.Post();
        }

        public static void WriteSample(DateTime now, object o) {
            BeginSample(now);
            wrfile.Write(o.ToString());
            EndSample();
        }

        public static void WriteSample(DateTime now, int channel, object o) {
            BeginSample(now, channel);
            wrfile.Write(o.ToString());
            EndSample();
        }

        public static void WriteBlock(DateTime now, int channel, Array A) {
            BeginSample(now, channel);
            foreach (var o in A) {
                WriteValue(o.ToString());
            }
            EndSample();
        }

        public static void Flush() {
            mutex.Wait();
            if (wrfile != null) {
                wrfile.Close();
                wrfile = null;
            }
            mutex.Post();
        }
    }
}
