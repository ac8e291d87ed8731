/*
 * Keeps settings in a JSON file beside the executable. Load reads and deserializes the file. When
 * the file is absent, Load builds defaults through the file constructor, which saves them at once.
 * Either way, the object keeps its path in settingsFile for later Save calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Settings
{
	[Serializable]
	public class Settings
	{
		private string settingsFile;

		public string comPort { get; set; }
		public List<string> files { get; set; }

		public Settings ()
		{
		}

		public Settings (string file)
		{
			settingsFile = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\" + file;
			Save();
		}

		public static Settings Load (string file)
		{
			string path = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\" + file;
			if (!File.Exists(path)) return new Settings(file);
			StreamReader reader = new FileInfo(path).OpenText();
			if (reader == null) throw new Exception(file + ": can't open!!");
			string json = reader.ReadToEnd();
			reader.Close();
			Settings settings = (Settings) JSON.JSON.Instance.ToObject(json, (Type) null, typeof(Settings).Assembly);
			// The path is set after deserializing, so a later Save writes back to the same file.
			settings.settingsFile = path;
			return settings;
		}

		public void Save ()
		{
			// IndentOutput is set on the shared instance, so it also shapes ToString and any later
			// output. FileMode.Create truncates an existing file.
			JSON.JSON.Instance.IndentOutput = true;
			StreamWriter writer = new StreamWriter(new FileStream(settingsFile, FileMode.Create, FileAccess.Write, FileShare.Read));
			if (writer == null) throw new Exception(settingsFile + ": can't open!!");
			string json = JSON.JSON.Instance.ToJSON(this);
			writer.Write(json);
			writer.Close();
		}

		public void Save (string file)
		{
			// Points the target at a file beside the executable, then writes there.
			settingsFile = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\" + file;
			Save();
		}

		public override string ToString ()
		{
			return JSON.JSON.Instance.ToJSON(this);
		}
	}
}
