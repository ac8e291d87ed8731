/*
 * Writes timestamped CSV rows to hourly log files under FilePath, with each row framed by
 * BeginSample and EndSample around one static Mutex. BeginSample takes the lock and, when needed,
 * calls newFile, which takes the same lock again; a Mutex allows this for its owning thread. The
 * caller then writes the row's values, and EndSample releases the lock once. The lock and the open
 * writer are static, so every caller shares one file. A row must begin and end on the same thread,
 * because only the owning thread can release a Mutex.
 */
using System;
using System.IO;
using System.Threading;

namespace DataLogging
{
	class SimpleMutex
	{
		Mutex mux = new Mutex();

		public void Wait ()
		{
			mux.WaitOne();
		}

		public void Post ()
		{
			mux.ReleaseMutex();
		}
	}

	class DataLogger
	{
		public enum State
		{
			Started,
			Stopped
		}

		public static string FilePath = "";
		public static string FilePrefix = "";
		public static string FileHeader = null;
		public static string DataHeader = "-- undefined data header --";
		static string TimeHeader = "Day, Hour, Min, Sec, Millisecond, TotalMs, ID, ";
		static SimpleMutex mutex = new SimpleMutex();
		static StreamWriter wrfile = null;

		static string fileName;
		static DateTime fileTime;

		public static string FileName { get { return fileName; } }
		public static DateTime FileTime { get { return fileTime; } }

		static void newFile (DateTime now)
		{
			try {
				mutex.Wait();
				if (wrfile != null) {
					wrfile.Close();
					wrfile = null;
				}
				if (!Directory.Exists(FilePath)) {
					Directory.CreateDirectory(FilePath);
				}
				// The name is FilePath, prefix, year, day of year and hour, then the lowest free
				// suffix n from 0 to 9999. A restart within the same hour therefore opens the next
				// number instead of overwriting the last file.
				fileName = FilePath + FilePrefix + now.Year + "-" + now.DayOfYear + "-" + now.Hour + "_";
				int n = 0;
				while (n < 10000 && File.Exists(fileName + n + ".csv")) n++;
				if (n >= 10000) {
					mutex.Post();
					// When all numbers are taken, no file is opened and wrfile stays null, so
					// BeginSample throws.
					return;
				}
				fileTime = now;
				fileName = fileName + n + ".csv";
				wrfile = new StreamWriter(fileName);
				if (FileHeader != null) {
					wrfile.WriteLine(FileHeader);
				}
				// The header line is left unterminated, and each row begins with a newline, so the
				// first BeginSample ends the header.
				wrfile.Write(TimeHeader);
				wrfile.Write(DataHeader);
				FileInfo info = new FileInfo(fileName);
				Console.Write(info.FullName + " opened\n");
			} catch (Exception e) {
				Console.WriteLine(e.Message);
			}
			mutex.Post();
		}

		public static void BeginSample (DateTime now, int channel)
		{
			// The lock is still held on return, so the caller writes its values and then must call
			// EndSample.
			mutex.Wait();
			// A new file starts when none is open or when the hour turns over, meaning the minute
			// is 0 and the last file was opened in a different hour.
			if (wrfile == null || (now.Minute == 0 && now.Hour != fileTime.Hour)) {
				newFile(now);
			}
			if (wrfile == null) {
				mutex.Post();
				throw new IOException("no log file open in " + FilePath);
			}
			// A row holds day of year, hour, minute, second, millisecond, ms since midnight and
			// channel, each followed by a comma, to match TimeHeader.
			wrfile.Write(Environment.NewLine);
			wrfile.Write(now.DayOfYear + ", ");
			wrfile.Write(now.Hour + ", ");
			wrfile.Write(now.Minute + ", ");
			wrfile.Write(now.Second + ", ");
			wrfile.Write(now.Millisecond + ", ");
			wrfile.Write(now.TimeOfDay.TotalMilliseconds + ", ");
			wrfile.Write(channel + ", ");
		}

		public static void BeginSample (int channel)
		{
			BeginSample(DateTime.Now, channel);
		}

		/// <summary>
		/// This writes without taking the lock, so it belongs between BeginSample and EndSample.
		/// Each value ends with a comma and a space.
		/// </summary>
		public static void WriteValue (object o)
		{
			wrfile.Write(o.ToString() + ", ");
		}

		public static void EndSample ()
		{
			mutex.Post();
		}

		public static void WriteSample (DateTime now, int channel, object o)
		{
			BeginSample(now, channel);
			wrfile.Write(o.ToString());
			EndSample();
		}

		public static void WriteValue (DateTime now, int channel, Array A)
		{
			BeginSample(now, channel);
			foreach (object item in A) {
				WriteValue(item.ToString());
			}
			EndSample();
		}

		public static void WriteValue (DateTime now, int channel, string s)
		{
			BeginSample(now, channel);
			wrfile.Write(s);
			EndSample();
		}

		/// <summary>
		/// Closing the writer makes the next BeginSample open a fresh file.
		/// </summary>
		public static void Flush ()
		{
			mutex.Wait();
			if (wrfile != null) {
				wrfile.Close();
				wrfile = null;
			}
			mutex.Post();
		}
	}
}
