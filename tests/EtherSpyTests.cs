/*
 * Feeds raw records to EtherSPY's MainForm through a pair of linked pseudo-terminals and checks
 * the rows it lists and the CSV it logs, then checks the settings, buffer, frame, logger,
 * sequence, tree and trace types directly. Configure has to come before Start, as the form's label
 * already reports the port from EtherSPY.json once it is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brarobex.DB;
using Brarobex.SeqCounter;
using EtherSPY;
using Xunit;

namespace Tests
{
    public class EtherSpyTests
    {
        static void Configure(string comPort)
        {
            var settings = Settings.Settings.Load("EtherSPY.json");
            settings.comPort = comPort;
            settings.Save();
        }

        static Form Start()
        {
            // as Brarobex.Application.StartForm creates it
            var form = (Form)Activator.CreateInstance(typeof(MainForm));
            form.Show();
            return form;
        }

        /// <summary>
        /// Builds a record as it comes off the port: a length byte counting the rest, 10 header
        /// bytes plus the payload; four little-endian tick bytes of which only the low two are
        /// filled; 'E', 'M'; addr's low byte and a 0; the type; seq; the payload. Ticks 900,
        /// 0x0384, with a four-byte payload start the record 14, 0x84, 0x03, 0, 0.
        /// </summary>
        static byte[] Record(uint ticks, ushort addr, emTypes type, byte seq, params byte[] payload)
        {
            var record = new List<byte> { (byte)(10 + payload.Length), (byte)ticks, (byte)(ticks >> 8), 0, 0, (byte)'E', (byte)'M', (byte)addr, 0, (byte)type, seq };
            record.AddRange(payload);
            return record.ToArray();
        }

        static void Send(Stream port, uint ticks, ushort addr, emTypes type, byte seq, params byte[] payload)
        {
            byte[] record = Record(ticks, addr, type, seq, payload);
            port.Write(record, 0, record.Length);
        }

        // as MainForm reads a record: without its length byte, the frame after the tick count
        static Frame Received(emTypes type, params byte[] payload)
        {
            // The bytes handed over still begin with the four tick bytes; the 4 passed beside them
            // matches that width.
            return new Frame(Record(0, 1, type, 0, payload).Skip(1).ToArray(), 4);
        }

        static void Sync(Stream port, uint ticks, ushort addr, byte seq, byte syncOffset)
        {
            // A sync payload is 27 bytes: syncOffset first, zeros after.
            Send(port, ticks, addr, emTypes.EM_SYNCFRAME, seq, new byte[27].Select((b, i) => i == 0 ? syncOffset : b).ToArray());
        }

        static void Resolve(Stream port, uint ticks, ushort from, ushort addr, string name)
        {
            // Sent from `from`, a resolve payload names addr: three zero bytes, addr's low byte, a
            // 0, then name in ASCII padded with NULs to 32 bytes, 37 in all.
            Send(port, ticks, from, emTypes.EM_RESOLVEFRAME, 0, new byte[] { 0, 0, 0, (byte)addr, 0 }.Concat(Encoding.ASCII.GetBytes(name.PadRight(32, '\0'))).ToArray());
        }

        [Fact]
        public void MainFormListsAndLogsTheUpdatesArrivingOnItsPort()
        {
            string dir = Exe.Temp();
            // socat makes two linked raw pseudo-terminals, linked as sniffer and etherspy in dir;
            // what the test writes into sniffer the form reads from etherspy.
            var socat = Process.Start("socat", "pty,raw,echo=0,link=" + dir + "/sniffer pty,raw,echo=0,link=" + dir + "/etherspy");
            try
            {
                // The links appear only once socat is up; wait at most 100 × 50 ms.
                for (int i = 0; i < 100 && !File.Exists(dir + "/etherspy"); i++) Thread.Sleep(50);
                Configure(dir + "/etherspy");
                // displayEntries is static and would otherwise keep rows from an earlier run.
                MainForm.displayEntries.Clear();
                // The two sync rounds below are expected to show this count and the next.
                uint epoch = Epoch.Count;
                var form = Start();
                var list = form.Controls.OfType<ListView>().Single();
                Assert.Equal(dir + "/etherspy open", form.Controls.OfType<Label>().Single().Text);

                using (var sniffer = new FileStream(dir + "/sniffer", FileMode.Open, FileAccess.Write))
                {
                    // A data frame before any sync; a first round of syncs from 1 and 2, resolves
                    // naming both, data from 2 and from 9, which is never synced or named; then a
                    // second round of syncs and data from 1.
                    Send(sniffer, 900, 1, emTypes.EM_DATAFRAME, 0, 0, 0, 0, 0);
                    Sync(sniffer, 1000, 1, 1, 0);
                    Sync(sniffer, 1044, 2, 1, 40);
                    Resolve(sniffer, 1050, 1, 1, "gateway");
                    Resolve(sniffer, 1052, 1, 2, "sensor");
                    Send(sniffer, 1060, 2, emTypes.EM_DATAFRAME, 1, 0, 0, 1, 0, 7);
                    Send(sniffer, 1062, 9, emTypes.EM_DATAFRAME, 1, 0, 0, 1, 0, 7);
                    Sync(sniffer, 2000, 1, 2, 0);
                    Sync(sniffer, 2038, 2, 2, 40);
                    Send(sniffer, 2070, 1, emTypes.EM_DATAFRAME, 2, 0, 0, 2, 0, 7);
                }
                // DoEvents runs the form's pending handlers on this thread; the loop stops, after
                // at most 500 × 20 ms, once there are four rows and row 2's last column shows the
                // 1 asserted for it below.
                for (int i = 0; i < 500 && (list.VirtualListSize < 4 || list.Items[2].SubItems[7].Text != "1"); i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(20);
                }
                var rows = Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i]).Select(row => row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                form.Close();

                Assert.Equal(4, rows.Length);
                // Column 1, the clock time, is left out and checked by pattern below. The fourth
                // value kept counts ticks from node 1's sync of the round: 1044 − 1000 = 44, 2038
                // − 2000 = 38. Neither the early data frame nor node 9 makes a row.
                Assert.Equal(new[] { (epoch).ToString(), "1", "gateway", "1", "0", "0", "2" }, rows[0].Where((s, i) => i != 1));
                Assert.Equal(new[] { (epoch).ToString(), "2", "sensor", "1", "44", "2", "1" }, rows[1].Where((s, i) => i != 1));
                Assert.Equal(new[] { (epoch + 1).ToString(), "1", "gateway", "2", "0", "0", "1" }, rows[2].Where((s, i) => i != 1));
                Assert.Equal(new[] { (epoch + 1).ToString(), "2", "sensor", "2", "38", "-1", "0" }, rows[3].Where((s, i) => i != 1));
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d$", rows[0][1]);
                // Rows 0 and 2, node 1 in each round, share a colour; rows 0 and 1 do not.
                Assert.Equal(list.Items[0].BackColor, list.Items[2].BackColor);
                Assert.NotEqual(list.Items[0].BackColor, list.Items[1].BackColor);

                // Each line loses its first six fields, the time columns. Offset counts ticks from
                // node 1's sync in the round, so resolves at 1050 and 1052 give 50 and 52; the
                // frame at 900 and the one from node 9 are not logged.
                var csv = File.ReadAllLines(DataLogging.DataLogger.FileName);
                Assert.Equal("Day, Hour, Min, Sec, Millisecond, TotalMs, ID, Type, Seq, Offset, Delta", csv[0]);
                Assert.Equal(new[] {
                    "1, EM_SYNCFRAME, 1, 0, 0, ", "2, EM_SYNCFRAME, 1, 44, 2, ", "1, EM_RESOLVEFRAME, 0, 50, 0, ",
                    "1, EM_RESOLVEFRAME, 0, 52, 0, ", "2, EM_DATAFRAME, 1, 60, 0, ", "1, EM_SYNCFRAME, 2, 0, 0, ",
                    "2, EM_SYNCFRAME, 2, 38, -1, ", "1, EM_DATAFRAME, 2, 70, 0, " }, csv.Skip(1).Select(line => string.Join(", ", line.Split(new[] { ", " }, StringSplitOptions.None).Skip(6))));
            }
            finally
            {
                // In finally, so socat and its pseudo-terminals do not outlive a failed assert.
                socat.Kill();
            }
        }

        [Fact]
        public void MainFormShowsAMissingOrUnopenablePort()
        {
            // An empty comPort and a port that cannot be opened each end up on the label, the
            // second after the port's path.
            Configure("");
            var form = Start();
            Assert.Equal("no comPort in EtherSPY.json", form.Controls.OfType<Label>().Single().Text);
            form.Close();

            Configure("/dev/none");
            form = Start();
            Assert.StartsWith("/dev/none: ", form.Controls.OfType<Label>().Single().Text);
            form.Close();
        }

        [Fact]
        public void SettingsSaveAndLoadRoundTrip()
        {
            var settings = Settings.Settings.Load("round.json");
            settings.comPort = "/dev/ttyS1";
            settings.files = new List<string> { "a.csv", "b.csv" };
            settings.Save();

            var loaded = Settings.Settings.Load("round.json");

            Assert.Equal("/dev/ttyS1", loaded.comPort);
            Assert.Equal(new[] { "a.csv", "b.csv" }, loaded.files);
        }

        [Fact]
        public void InputBufferGetBytesReadsAcrossChunksAndZeroFillsShortReads()
        {
            var buffer = new InputBuffer();
            buffer.Add(new byte[] { 1, 2, 3 });
            buffer.Add(new byte[] { 4, 5 });
            buffer.Add(new byte[] { 6, 7, 8 });

            // getBytes(1, 5) skips byte 1 and takes 2 to 6 across all three chunks, leaving 7 and
            // 8; getBytes(0, 4) finds two bytes and pads with zeros, and once the buffer is empty
            // it gives null.
            Assert.Equal(new byte[] { 2, 3, 4, 5, 6 }, buffer.getBytes(1, 5));
            Assert.Equal(2, buffer.count);
            Assert.Equal(7, buffer[0]);
            Assert.Equal(new byte[] { 7, 8, 0, 0 }, buffer.getBytes(0, 4));
            Assert.Equal(0, buffer.count);
            Assert.Null(buffer.getBytes(0, 1));
        }

        [Fact]
        public void EmFramesGiveTheirWholePayload()
        {
            // data is the whole payload; payload is what follows its first four bytes.
            var data = new emDataFrame(Received(emTypes.EM_DATAFRAME, 1, 0, 2, 0, 7, 8, 9));
            Assert.Equal(new byte[] { 1, 0, 2, 0, 7, 8, 9 }, data.data);
            Assert.Equal(new byte[] { 7, 8, 9 }, data.payload);
            Assert.Equal(27, new emSyncFrame(Received(emTypes.EM_SYNCFRAME, new byte[27])).data.Length);
            Assert.Equal(37, new emResolveFrame(Received(emTypes.EM_RESOLVEFRAME, new byte[37])).data.Length);
        }

        [Fact]
        public void DataLoggerStartsAFileEachHourAndThrowsWithoutOne()
        {
            // FilePath keeps its trailing separator. Samples at 12:30, 13:00 and 14:00 each start
            // a new file numbered _0; the middle number is the day of the year, 1 for 1 January.
            DataLogging.DataLogger.FilePath = Exe.Temp() + Path.DirectorySeparatorChar;
            foreach (int hour in new[] { 12, 13, 14 })
            {
                DataLogging.DataLogger.WriteSample(new DateTime(2026, 1, 1, hour, hour == 12 ? 30 : 0, 0), 1, "v");
                Assert.EndsWith("2026-1-" + hour + "_0.csv", DataLogging.DataLogger.FileName);
            }
            DataLogging.DataLogger.Flush();

            // A folder path inside an ordinary file cannot be created, so the write throws
            // IOException; Flush afterwards must still return within 5 s.
            string file = Path.Combine(Exe.Temp(), "file");
            File.WriteAllText(file, "");
            DataLogging.DataLogger.FilePath = file + Path.DirectorySeparatorChar;
            Assert.Throws<IOException>(() => DataLogging.DataLogger.WriteSample(DateTime.Now, 1, "v"));
            Assert.True(System.Threading.Tasks.Task.Run(() => DataLogging.DataLogger.Flush()).Wait(5000));
        }

        [Fact]
        public void SeqComparesAcrossTheWrap()
        {
            // ++ on 127 wraps to 0. Across the wrap 5 counts as after 120, CompareTo giving 2, and
            // 120 as before 5; with equal first numbers the second decides. < throws
            // ApplicationException, and CompareTo with something not a Seq throws
            // ArgumentException.
            var high = new Seq(127, 0);
            Assert.Equal(2, new Seq(5, 0).CompareTo(new Seq(120, 0)));
            Assert.Equal(-1, new Seq(120, 0).CompareTo(new Seq(5, 0)));
            Assert.True(new Seq(10, 0) > new Seq(5, 0));
            Assert.Equal(1, new Seq(5, 9).CompareTo(new Seq(5, 3)));
            Assert.Equal(-1, new Seq(5, 0).CompareTo(new Seq(10, 0)));
            Assert.True(new Seq(5, 3) >= new Seq(5, 3));
            Assert.Equal(0, (++high).seq);
            Assert.Throws<ApplicationException>(() => new Seq(1, 0) < new Seq(2, 0));
            Assert.Throws<ArgumentException>(() => new Seq(1, 0).CompareTo(1));
        }

        [Fact]
        public void DbSetWalksItsTreeAndPostSeqReachesItsParents()
        {
            // Four names with ids 0 to 3; the sets are made in the order root, a, c, b, with c
            // under a, and a and b under root.
            var db = new dbDict(new[] { new dbEnum(0, "root"), new dbEnum(1, "a"), new dbEnum(2, "b"), new dbEnum(3, "c") });
            var root = new dbSet(db, "root", null);
            var a = new dbSet(db, "a", root, new dbItem[0]);
            var c = new dbSet(db, "c", a, new dbItem[0]);
            var b = new dbSet(db, "b", root, new dbItem[0]);

            var pre = new List<string>();
            // The callback's third argument is the item's index among its siblings, so b, root's
            // second kid, reports 1.
            root.DepthFirst(null, SearchEnum.PreOrder, (o, item, i) => { pre.Add(item.name + i); return o; }, 0);
            var post = new List<string>();
            root.DepthFirst(null, SearchEnum.PostOrder, (o, item, i) => { post.Add(item.name + i); return o; }, 0);
            Assert.Equal(new[] { "root0", "a0", "c0", "b1" }, pre);
            Assert.Equal(new[] { "c0", "a0", "b1", "root0" }, post);
            Assert.Same(c, db["c"]);
            Assert.Equal(1, db.Id("a"));
            // db[2] is c, though the enum with id 2 is named b; setting db[1] leaves db[2] as it
            // was.
            db[1] = b;
            Assert.Same(b, db[1]);
            Assert.Same(c, db[2]);

            int rootSeqSeen = -1;
            // root's seq already reads 1 when c's ValueChanged handler runs, so PostSeq bumps the
            // parents first; a is bumped too.
            c.ValueChanged += (sender, e) => rootSeqSeen = root.seq.seq;
            c.PostSeq();
            Assert.Equal(1, rootSeqSeen);
            Assert.Equal(1, a.seq.seq);
        }

        [Fact]
        public void StartTraceWritesItsTraceFile()
        {
            Brarobex.Application.StartTrace();
            Trace.WriteLine("traced line");

            // Single: exactly one trace file in the base folder. FileShare.ReadWrite lets it be
            // read while another handle still has it open for writing.
            string file = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.trace").Single();
            string text;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Matches(@"started\r?\n", text);
            // The traced line follows a line naming this test method and ending ".0:".
            Assert.Contains("StartTraceWritesItsTraceFile.0:" + Environment.NewLine + "traced line", text);
        }
    }
}
