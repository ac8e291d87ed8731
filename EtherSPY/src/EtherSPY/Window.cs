using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;
using DataLogging;

namespace EtherSPY
{
	/// <summary>
	/// Lists the sync updates of the devices a sniffer reports on its serial port. Each record on
	/// the wire is one length byte n, then n bytes: the 4-byte MCU tick count, then the frame from
	/// its link header on.
	/// </summary>
	public class MainForm : Form
	{
		public static List<DeviceUpdate> displayEntries = new List<DeviceUpdate>();

		const string settingsFile = "EtherSPY.json";
		SerialPort port;
		InputBuffer input = new InputBuffer();
		Dictionary<ushort, DeviceInfo> devices = new Dictionary<ushort, DeviceInfo>();
		Epoch epoch;
		ListView list = new ListView();
		Label status = new Label();
		Timer timer = new Timer();

		public MainForm ()
		{
			Text = "EtherSPY";
			Width = 720;
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.VirtualMode = true;
			list.RetrieveVirtualItem += (sender, e) => e.Item = Row(displayEntries[e.ItemIndex]);
			foreach (string column in new string[] { "Epoch", "Time", "Addr", "Name", "Seq", "Offset", "Delta (ms)", "Messages" })
				list.Columns.Add(column, 84);
			status.Dock = DockStyle.Bottom;
			Controls.Add(list);
			Controls.Add(status);

			DataLogger.FilePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\log\\";
			DataLogger.FilePrefix = "EtherSPY";
			DataLogger.DataHeader = "Type, Seq, Offset, Delta";
			FormClosed += (sender, e) => { timer.Stop(); DataLogger.Flush(); if (port != null) port.Close(); };

			string comPort = Settings.Settings.Load(settingsFile).comPort;
			if (String.IsNullOrEmpty(comPort)) {
				status.Text = "no comPort in " + settingsFile;
				return;
			}
			try {
				port = new SerialPort(comPort, 115200);
				port.Open();
				status.Text = comPort + " open";
			} catch (Exception e) {
				status.Text = comPort + ": " + e.Message;
				return;
			}
			// Mono never raises DataReceived, so the port is read from the timer.
			timer.Interval = 20;
			timer.Tick += (sender, e) => Read();
			timer.Start();
		}

		void Read ()
		{
			byte[] chunk = new byte[port.BytesToRead];
			if (chunk.Length == 0) return;
			Array.Resize(ref chunk, port.Read(chunk, 0, chunk.Length));
			input.Add(chunk);
			while (input.count > 0 && input.count > input[0]) {
				byte[] record = input.getBytes(1, input[0]);
				Receive(new Frame(record, 4));
			}
			ShowEntries();
		}

		void Receive (Frame frame)
		{
			uint ticks = frame.Teta(0);
			TimeSpan now = DateTime.Now.TimeOfDay;
			emFrame em = new emFrame(frame);
			switch (em.type) {
				case emTypes.EM_SYNCFRAME:    em = new emSyncFrame(frame);    break;
				case emTypes.EM_RESOLVEFRAME: em = new emResolveFrame(frame); break;
				case emTypes.EM_DATAFRAME:    em = new emDataFrame(frame);    break;
			}
			if (em.type == emTypes.EM_SYNCFRAME && ((emSyncFrame)em).syncOffset == 0)
				epoch = new Epoch(now, ticks);
			if (epoch == null) return;

			DeviceInfo device;
			if (devices.TryGetValue(em.addr, out device)) {
				device.Add(epoch, now, ticks, em);
			} else if (em.type == emTypes.EM_SYNCFRAME) {
				devices.Add(em.addr, device = new DeviceInfo(epoch, now, ticks, (emSyncFrame)em));
			} else {
				return;
			}
			DeviceInfo named;
			if (em.type == emTypes.EM_RESOLVEFRAME && devices.TryGetValue(((emResolveFrame)em).addr, out named))
				named.Name = ((emResolveFrame)em).name;

			DeviceUpdate update = device.update;
			if (update.frame != em) update = update.msgFrames[update.msgFrames.Count - 1];
			DataLogger.WriteValue(DateTime.Now, update.Addr, new object[] { update.Type, em.seq, update.Offset, update.Delta });
		}

		// Rows are made as the list shows them, with their device's name and message count as they
		// are then.
		void ShowEntries ()
		{
			list.VirtualListSize = displayEntries.Count;
			list.Invalidate();
		}

		ListViewItem Row (DeviceUpdate update)
		{
			DeviceInfo device = devices[update.Addr];
			ListViewItem row = new ListViewItem(new string[] {
				update.Epoch.count.ToString(), update.TimeStamp.ToString(@"hh\:mm\:ss\.fff"),
				update.Addr.ToString(), device.Name, update.frame.seq.ToString(), update.Offset.ToString(),
				update.Delta.ToString(), update.msgFrames.Count.ToString() });
			row.BackColor = device.Color;
			return row;
		}
	}
}
