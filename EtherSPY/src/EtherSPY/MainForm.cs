/*
 * Polls a serial port, splits its bytes into length-prefixed records and decodes each record into
 * a frame. Frames are grouped per device address, every accepted frame is logged to CSV, and sync
 * updates are listed in a virtual list. Read feeds the InputBuffer and calls Receive for each
 * whole record. Receive ties each frame to the current Epoch, which a sync frame with offset 0
 * starts, and to a DeviceInfo. DeviceInfo.Add appends sync updates to the static displayEntries,
 * which the list reads through Row on each repaint. Epoch's static fields hold the latest epoch's
 * count, ticks and time between constructions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Ports;
using System.Media;
using Settings;
using DataLogging;

namespace EtherSPY
{
	public class Epoch
	{
		public static uint Count;
		public static uint Ticks;
		public static TimeSpan Time;

		public uint count;
		public uint ticks;
		public TimeSpan time;

		private uint delta;
		public uint Delta { get { return delta; } }

		/// <summary>
		/// Delta is the MCU tick gap to the previous epoch, computed in uint so a counter wrap
		/// still gives the forward gap: a previous count of 4294967290 and a new count of 10 give
		/// 16. The static fields are overwritten after that, so this order matters.
		/// </summary>
		public Epoch (TimeSpan time, uint ticks)
		{
			this.delta = ticks - Ticks;
			this.count = Count++;
			this.ticks = Epoch.Ticks = ticks;
			this.time  = Epoch.Time  = time;
		}
	}

	public abstract class Update 
	{
		protected Update ()
		{
		}
	}

	public class DeviceUpdate : Update
	{
		private TimeSpan stamp;
		private uint ticks;
		public emFrame frame;
		private uint offset;
		private int delta;
		public Epoch epoch;
		public int X;
		public int Y;
		public List<DeviceUpdate> msgFrames; 

		public ushort   Addr      { get { return frame.addr;    } }
		public emTypes  Type      { get { return frame.type;    } }
		public TimeSpan TimeStamp { get { return stamp;         } }
		public uint     Ticks     { get { return ticks;         } }
		public byte     Offset    { get { return (byte) offset; } }
		public sbyte    Delta     { get { return (sbyte) (delta / DeviceInfo.mcuTicksPerMs); } }
		public Epoch Epoch        { get { return epoch; } }


		public void Add (DeviceUpdate update)
		{
			msgFrames.Add(update);
		}

		/// <summary>
		/// Offset is the tick distance from the epoch start; it is kept whole but exposed as its
		/// low byte. For a sync frame, delta is that byte minus the offset the frame reports, and
		/// Delta converts it to milliseconds at mcuTicksPerMs. For example, Offset 30 and
		/// syncOffset 24 give 6 ticks, shown as 3 ms. Other frames get delta 0.
		/// </summary>
		public DeviceUpdate (Epoch epoch, TimeSpan now, uint ticks, emFrame frame)
		{
			this.stamp = now;
			this.frame = frame;
			this.epoch = epoch;
			this.ticks = ticks;
			offset = ticks - epoch.ticks;
			if (frame.type == emTypes.EM_SYNCFRAME) {
				delta = this.Offset - ((emSyncFrame)frame).syncOffset;
			} else {
				delta = 0;
			}
			msgFrames = new List<DeviceUpdate>();
		}
	}

	public class DeviceInfo
	{
		public static int mcuTicksPerMs = 2;
		public static int winTicksPerMs = 10000;
		const  int        kMaxColors = 12;
		static Color[]    Colors = {  Color.Red,
										Color.Orange,
										Color.Yellow,
										Color.Chartreuse,
										Color.Green,
										Color.SpringGreen,
									    Color.Cyan,
									    Color.Azure,
										Color.Blue,
										Color.Violet,
										Color.Pink,
										Color.Magenta
									  };
		static int        colorIndex = 0;

		private ushort   addr;
		public string	 Name;
		public int       Row;
		public Color     Color;
		public DeviceUpdate update;
		public List<DeviceUpdate> updates;

		public ushort Addr { get { return addr; } }

		/// <summary>
		/// A sync frame starts a new update, which becomes current and is listed in displayEntries.
		/// Any other frame is attached to the current update's msgFrames, or becomes the current
		/// update if there is none yet.
		/// </summary>
		public void Add (Epoch epoch, TimeSpan now, uint ticks, emFrame frame)
		{
			if (frame.type == emTypes.EM_SYNCFRAME) {
				updates.Add (update = new DeviceUpdate(epoch, now, ticks, frame));
				MainForm.displayEntries.Add(update);
			} else {
				if (update==null) {
					updates.Add (update = new DeviceUpdate(epoch, now, ticks, frame));
				} else {
					update.Add (new DeviceUpdate(epoch, now, ticks, frame));
				}
			}
		}

		public DeviceInfo (Epoch epoch, TimeSpan now, uint ticks, emSyncFrame sync)
		{
			this.addr = sync.addr;
			this.updates = new List<DeviceUpdate>();
			Add (epoch, now, ticks, sync);
			// Colors cycle through the 12 entries in the order devices appear, so the 13th device
			// reuses the first color.
			this.Color = Colors[colorIndex++ % kMaxColors];
		}
	}

	class BaseFoo 
	{
		public void Write () 
		{
			Console.WriteLine("Hello simple world");
				}
	}
	class DerFoo : BaseFoo 
	{
		/// <summary>
		/// Declared with new, so it hides BaseFoo.Write: a call through a BaseFoo reference still
		/// prints the base text.
		/// </summary>
		new public void Write () 
		{
			Console.WriteLine("Hello complicated world");
				}
	}

	/// <summary>
	/// Queues received byte chunks and keeps their total length in _count, so the chunks can be
	/// read as one flat byte sequence. Add, Insert and Remove hide the List methods and adjust
	/// _count only when called through an InputBuffer reference. The delegates reach the base List
	/// methods.
	/// </summary>
	class InputBuffer : List<byte[]>
	{
		int _count;

		public InputBuffer ()
		: base ()
		{
			this._count = 0;
			this.listAdd = item => { base.Add(item); return true; };
			this.listInsert = (index, item) => { base.Insert(index, item); return true; };
			this.listRemove = base.Remove;
		}

		public int count  { get { return _count; } }

		delegate bool listAddDeligate (byte[] item);

		listAddDeligate listAdd;

		public new bool Add (byte[] item)
		{
			_count += item.Length;
			return listAdd(item);
		}

		delegate bool listInsertDeligate (int index, byte[] item);

		listInsertDeligate listInsert;

		public new bool Insert (int index, byte[] item)
		{
			_count += item.Length;
			return listInsert(index, item);
		}

		delegate bool listRemoveDeligate (byte[] item);

		listRemoveDeligate listRemove;

		public new bool Remove (byte[] item)
		{
			_count -= item.Length;
			return listRemove(item);
		}

		/// <summary>
		/// Maps a flat index onto the chunks by subtracting each chunk's length. For example, with
		/// chunks of 3 and 5 bytes, index 4 is position 1 of the second chunk. An index out of
		/// range gives 0.
		/// </summary>
		public byte this[int index]
		{
			get {
				if (index < 0 || index >= _count) return 0;
				foreach(byte[] b in this) {
					if (index < b.Length)
						return b[index];
					index -= b.Length;
				}
				return 0;
			}
		}

		/// <summary>
		/// Consumes bytes from the front. Bytes before index are dropped, count bytes from index
		/// are copied out, every chunk passed is removed, and the unread tail of the last chunk
		/// goes back to the front. For example, one 7-byte chunk read with getBytes(1, 5) returns
		/// bytes 1 to 5 and leaves a 1-byte chunk, so count goes from 7 to 1. The loop walks a
		/// ToArray copy because it edits the list. If the buffer runs short, the rest of the result
		/// stays zero.
		/// </summary>
		public byte[] getBytes(int index, int count)
		{
			if (index < 0 || index >= _count) return null;
			int i = 0;
			byte[] result = new byte[count];
			foreach (byte[] b in this.ToArray()) {
				int j = index;
				if (index < b.Length) {
					j = index;
					for (; i < count && j < b.Length; i++) {
						result[i] = b[j];
						j++;
					}
					index = 0;
				} else {
					index -= b.Length;
				}
				this.Remove(b);
				if (j < b.Length) {
					byte[] v = new byte[b.Length - j];
					int k = 0;
					while (j < b.Length) {
						v[k] = b[j];
						j++;
						k++;
					}
					this.Insert(0, v);
				}
				if (i >= count) break;
			}
			if (i < count) Console.WriteLine("short input buffer!");
			return result;
		}
	}

	public class Frame
	{
		protected byte[] frame = null;
		protected int BaseFrameOffset = 0;

		public byte[] data { get { return frame; } }

		public Frame(Frame f) {
			frame = f.frame;
			BaseFrameOffset = f.BaseFrameOffset;
		}

		public Frame(byte[] data) {
			 frame = data;
		}

		/// <summary>
		/// The size constructor runs first: it asserts that the length is under 256 and allocates
		/// an array, which data then replaces.
		/// </summary>
		public Frame(byte[] data, int offset)
			: this(data.Length)
		{
			 frame = data;
			 BaseFrameOffset = offset;
		}

		public Frame (int size) {
			assert (size < 256, "frame size overflow!");
			frame = new byte[size];
		}

		/// <summary>
		/// Throws for any character above 255 instead of dropping its high bits.
		/// </summary>
		public static byte C2b (char c) {
			assert(c < 256, "character overflows a byte");
			return (byte)c;
		}

		public static byte[] S2b (string value) {
			byte[] result = new byte[value.Length];
			for (int i=0; i < result.Length; i++) {
				result[i] = C2b(value[i]);
			}
			return result;
		}

		static void assert (bool pass, string msg)
		{
			if (! pass) throw new Exception("EM: " + msg);
		}

		/// <summary>
		/// Reads 4 bytes little-endian at a raw index, not shifted by BaseFrameOffset. For example,
		/// the bytes 10 27 00 00 hex give 0x2710, which is 10000.
		/// </summary>
		public uint Teta(int index)
		{
			return (uint)frame[index+3] << 24 |
			(uint)frame[index+2] << 16 |
			(uint)frame[index+1] << 8 |
			 frame[index];
		}

		public void Teta(int index, uint value)
		{
			frame[index+3] = (byte)(value >> 24);
			frame[index+2] = (byte)(value >> 16);
			frame[index+1] = (byte)(value >>  8);
			frame[index+0] = (byte) value;
		}

		public ushort Wyde(int index)
		{
			return (ushort) (frame[index+1] << 8 |
							 frame[index]);
		}

		public void Wyde(int index, int value)
		{
			frame[index+1] = (byte)(value >> 8);
			frame[index+0] = (byte) value;
		}

		public byte Byte(int index)
		{
			return frame[index];
		}

		public void Byte(int index, byte value)
		{
			frame[index] = value;
		}

		public byte[] GetBytes(int offset, int n)
		{
			byte[] result = new byte[n];
			for (int i=0; i<n; i++) {
				result[i] = frame[offset+i];
			}
			return result;
		}

		public void SetBytes(int offset, byte[] value)
		{
			if (value==null) return;
			value.CopyTo(frame, offset);
		}
	}

	public class LinkFrame : Frame
	{
		static void AddLinkFrameMethod(LinkFrame frame) {
		}

		public delegate void InitLinkFrameDeligate(LinkFrame frame);

		/// <summary>
		/// A static hook that the size constructor runs on each LinkFrame it builds. By default it
		/// does nothing, and it can be reassigned.
		/// </summary>
		public static InitLinkFrameDeligate AddLinkFrame = AddLinkFrameMethod;

		protected int LinkHeaderOffset { get { return base.BaseFrameOffset; } }
		protected const int HeaderSize = 2;
		const ushort EM_PROTOCOL = 19781;
		const byte EM_PROTOCOL_VERSION = 0x2;

		/// <summary>
		/// Hides Frame.data, so through a LinkFrame reference it returns only the 2 link header
		/// bytes at LinkHeaderOffset, and setting it copies the value in there.
		/// </summary>
		public byte[] data {
			get {
				return GetBytes(LinkHeaderOffset, HeaderSize);
			}
			set {
				SetBytes(LinkHeaderOffset, value);
			}
		}

		public object device;

		/// <summary>
		/// Reserves HeaderSize bytes ahead of the payload and writes the protocol number into them
		/// before the hook sees the frame.
		/// </summary>
		public LinkFrame(int size)
		:base(HeaderSize + size)
		{
			Wyde(LinkHeaderOffset, EM_PROTOCOL);
			AddLinkFrame(this);
		}

		public LinkFrame(byte[] data)
			: base(data)
		{
		}

		public LinkFrame(Frame frame)
			: base(frame) 
		{
		}
	}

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
			// In virtual mode no rows are stored; each row is built on request from
			// displayEntries, so VirtualListSize must not exceed its count.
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

			// When the settings file does not exist, Load creates it without a comPort, so a first
			// run stops here with a message.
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
			// Reads only the bytes already buffered, then shrinks the chunk to the count actually
			// read.
			byte[] chunk = new byte[port.BytesToRead];
			if (chunk.Length == 0) return;
			Array.Resize(ref chunk, port.Read(chunk, 0, chunk.Length));
			input.Add(chunk);
			// A record is a length byte n followed by n bytes, so it is complete once more than n
			// bytes are buffered. For example, 6 buffered bytes with n = 5 make a whole record,
			// while 5 do not. getBytes(1, n) drops the length byte along with the record.
			while (input.count > 0 && input.count > input[0]) {
				byte[] record = input.getBytes(1, input[0]);
				// Offset 4 marks where the link header starts, after the 4-byte tick count.
				Receive(new Frame(record, 4));
			}
			ShowEntries();
		}

		void Receive (Frame frame)
		{
			uint ticks = frame.Teta(0);
			TimeSpan now = DateTime.Now.TimeOfDay;
			// The frame is first read generically to learn its type and then rebuilt as the
			// matching subtype. Any other type stays generic.
			emFrame em = new emFrame(frame);
			switch (em.type) {
				case emTypes.EM_SYNCFRAME:    em = new emSyncFrame(frame);    break;
				case emTypes.EM_RESOLVEFRAME: em = new emResolveFrame(frame); break;
				case emTypes.EM_DATAFRAME:    em = new emDataFrame(frame);    break;
			}
			// A sync frame with offset 0 opens a new epoch, and frames that arrive before the
			// first such frame are dropped.
			if (em.type == emTypes.EM_SYNCFRAME && ((emSyncFrame)em).syncOffset == 0)
				epoch = new Epoch(now, ticks);
			if (epoch == null) return;

			DeviceInfo device;
			// Only a sync frame can introduce a new address. Other frames from unknown addresses
			// are dropped without being logged.
			if (devices.TryGetValue(em.addr, out device)) {
				device.Add(epoch, now, ticks, em);
			} else if (em.type == emTypes.EM_SYNCFRAME) {
				devices.Add(em.addr, device = new DeviceInfo(epoch, now, ticks, (emSyncFrame)em));
			} else {
				return;
			}
			DeviceInfo named;
			// A resolve frame names the device at the address read from the frame, if that device
			// is already known.
			if (em.type == emTypes.EM_RESOLVEFRAME && devices.TryGetValue(((emResolveFrame)em).addr, out named))
				named.Name = ((emResolveFrame)em).name;

			// The logged update is the device's current sync update when this frame belongs to it;
			// otherwise it is the entry just appended to msgFrames. The address becomes the CSV
			// channel, and the values follow DataHeader.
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

		/// <summary>
		/// Looks the device up on every call, so the name and message count shown are current at
		/// paint time.
		/// </summary>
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
