// Stand-in for the sniffer device that EtherSPY reads, hardware this machine lacks. It plays a
// mesh of devices from its arguments and writes what a sniffer would report to a serial port
// (one end of a socat pty pair): each period, every device sends its sync frame in its slot,
// then a resolve frame with its name and a data frame. Each record is one length byte n, then n
// bytes: the MCU tick count (2 ticks a millisecond, little-endian), the 'EM' link header, addr,
// type, seq and payload.
//
// usage: Sniffer <port> <period ms> <addr>:<name>:<slot offset in ticks> ...
// The device with slot offset 0 opens each epoch.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

class Sniffer
{
    static Stopwatch clock = Stopwatch.StartNew();
    static Stream port;

    static void Send(ushort addr, char type, byte seq, byte[] payload)
    {
        uint ticks = (uint)(clock.ElapsedMilliseconds * 2);
        var record = new byte[] { (byte)(10 + payload.Length), (byte)ticks, (byte)(ticks >> 8), (byte)(ticks >> 16), (byte)(ticks >> 24),
            (byte)'E', (byte)'M', (byte)addr, (byte)(addr >> 8), (byte)type, seq }.Concat(payload).ToArray();
        port.Write(record, 0, record.Length);
        port.Flush();
    }

    static void Main(string[] args)
    {
        port = new FileStream(args[0], FileMode.Open, FileAccess.Write);
        int period = int.Parse(args[1]);
        var devices = args.Skip(2).Select(a => a.Split(':')).OrderBy(d => byte.Parse(d[2])).ToArray();
        for (byte seq = 0; ; seq++)
        {
            long start = clock.ElapsedMilliseconds;
            foreach (string[] device in devices)
            {
                ushort addr = ushort.Parse(device[0]);
                byte offset = byte.Parse(device[2]);
                Thread.Sleep((int)Math.Max(0, start + offset / 2 - clock.ElapsedMilliseconds));
                // sync: syncOffset, status bits, 8 neighbour entries, seen-frame count
                Send(addr, 'S', seq, new byte[] { offset, 0 }.Concat(new byte[8 * 3]).Concat(new byte[] { (byte)devices.Length }).ToArray());
                // resolve: fwd, rType, addr, 32-byte name
                var name = new byte[32];
                Encoding.ASCII.GetBytes(device[1], 0, Math.Min(32, device[1].Length), name, 0);
                Send(addr, 'R', seq, new byte[] { 0, 0, 0, (byte)addr, (byte)(addr >> 8) }.Concat(name).ToArray());
                // data: fwd, dst, payload
                Send(addr, 'D', seq, new byte[] { 0, 0, 0, 0, seq, offset });
            }
            Thread.Sleep((int)Math.Max(0, start + period - clock.ElapsedMilliseconds));
        }
    }
}
