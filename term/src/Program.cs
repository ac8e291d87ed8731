/*
 * An interactive serial terminal that opens the port named on the command line, sends each console
 * keystroke to it, and echoes received data to the console and, optionally, to a capture file.
 * Received data is handled by dataReady on the port's DataReceived thread. That handler reads the
 * packet-mode flag and start time set by F4, and shares the capture writer with F2's setCapture
 * through wrfileLock. Main loops over sessions: it waits for the port name to be listed, opens the
 * port and runs the key loop until an exception occurs. It then disposes the port and waits for
 * the name to vanish before waiting again.
 */
using System;
using System.IO;

namespace term
{
    class Program
    {

    static string copyrightStr = "Example Embedded Systems - www.embedded-systems.example\n"   +
                                 "Copyright (c) 1989-2013 Sample Author\n\n";
    static void keyPressed(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
    {
    }
    /// <summary>
    /// Prints the banner and key list. It runs on F1 and when no port argument is given.
    /// </summary>
    static void usage()
    {
            System.Console.WriteLine(copyrightStr    +
                                     "Usage:\n"    +
                                     "     F1: help\n" + 
                                     "     F2: assign capture file\n" +
                                     "     F4: packet mode\n" +
                                     "     F5: send file\n");
    }
    /// <summary>
    /// Written by F4 on the main thread and read by dataReady on the port's event thread.
    /// </summary>
    static Boolean packetMode = false;

    /// <summary>
    /// Reference point for packet timestamps. packetMode starts false, so this is always set by a
    /// toggle before dataReady reads it.
    /// </summary>
    static System.DateTime timeStarted;
    static void togglePacketMode()
    {
        packetMode = !packetMode;
        timeStarted = System.DateTime.Now;
        System.Console.WriteLine("packetMode: " + packetMode);
    }

    static System.IO.StreamReader rdfile = null;
    static System.IO.StreamWriter wrfile = null;
    /// <summary>
    /// Guards wrfile between setCapture on the main thread and dataReady on the event thread.
    /// </summary>
    static object wrfileLock = new object();
    static void setCapture()
    {
        // Closing the old capture first means that F2 followed by Esc simply ends capturing.
        lock (wrfileLock)
        {
            if (wrfile != null)
            {
                wrfile.Close();
                wrfile = null;
            }
        }
        for (; ;)
        {
            System.Console.Write("Filename?: ");
            String str = "";
            ConsoleKeyInfo key = System.Console.ReadKey();
            if (key.Key == ConsoleKey.Escape)
            {
                // Blanks the prompt line: 12 spaces cover the 11-character "Filename?: ".
                System.Console.SetCursorPosition(0, System.Console.CursorTop);
                System.Console.Write("            ");
                System.Console.SetCursorPosition(0, System.Console.CursorTop);
                break;
            }
            // The key already read becomes the first character, and Enter ends the name without
            // being added to it.
            do
            {
                str += key.KeyChar.ToString();
                key = System.Console.ReadKey();
            }
            while (key.Key != ConsoleKey.Enter);
            System.Console.WriteLine("\n" + str);
            try
            {
                if (System.IO.File.Exists(str))
                {
                    System.IO.File.GetAttributes(str);
                    System.Console.Write("Overwrite (y)?: ");
                    key = System.Console.ReadKey();
                    // Only Y or Enter confirms. Any other key clears the prompt and asks for a new
                    // name.
                    if (key.Key != ConsoleKey.Y && key.Key != ConsoleKey.Enter)
                    {
                        System.Console.SetCursorPosition(0, System.Console.CursorTop);
                        System.Console.Write("                 ");
                        System.Console.SetCursorPosition(0, System.Console.CursorTop);
                        continue;
                    }
                }
                // A StreamWriter built from a path truncates an existing file, which is why the
                // overwrite question comes first.
                wrfile = new System.IO.StreamWriter(str);
                System.Console.Write(new System.IO.FileInfo(str).FullName + " opened\n");
            }
            catch (Exception e)
            {
                // An unusable path prints the error and prompts again rather than leaving the
                // method.
                System.Console.WriteLine(e.Message);
                continue;
            }
            break;
        }
    }

    static void sendFile()
    {
        // A reader from an earlier F5 stays open until this point, since Main does not close it
        // after sending.
        if (rdfile != null)
        {
            rdfile.Close();
            rdfile = null;
        }
        for (; ;)
        {
            System.Console.Write("Filename?: ");
            String str = "";
            ConsoleKeyInfo key = System.Console.ReadKey();
            if (key.Key == ConsoleKey.Escape)
            {
                System.Console.SetCursorPosition(0, System.Console.CursorTop);
                System.Console.Write("            ");
                System.Console.SetCursorPosition(0, System.Console.CursorTop);
                break;
            }
            do
            {
                str += key.KeyChar.ToString();
                key = System.Console.ReadKey();
            }
            while (key.Key != ConsoleKey.Enter);
            System.Console.WriteLine("\n" + str);
            try
            {
                // A missing name ends the prompt with rdfile null, so Main's F5 case sends
                // nothing.
                if (!System.IO.File.Exists(str))
                {
                    System.Console.Write("Doesn't exist");
                    break;
                }
                rdfile = new System.IO.StreamReader(str);
                System.Console.Write(new System.IO.FileInfo(str).FullName + " opened\n");
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                continue;
            }
            break;
        }
    }

        /// <summary>
        /// Raised by the serial port on a separate thread whenever bytes arrive, and writes them to
        /// the console and the capture file.
        /// </summary>
        static void dataReady(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                string line;

                if (packetMode)
                {
                    // The time is taken when the event fires, before ReadLine waits for the rest
                    // of the line, so the stamp marks the line's first arriving bytes.
                    System.DateTime dt = System.DateTime.Now;
                    // ReadLine strips the port's NewLine, which is "\n" by default, so one is
                    // appended again. With the infinite ReadTimeout, this call blocks until that
                    // terminator arrives.
                    line = ((System.IO.Ports.SerialPort)sender).ReadLine() + "\n";
                    // Elapsed milliseconds since the last F4, to three decimals. For example,
                    // 1234.5678 ms prints "1234.568: ".
                    String str = String.Format("{0:0.000}", (dt - timeStarted).TotalMilliseconds);
                    System.Console.Write(str + ": ");
                    lock (wrfileLock) if (wrfile != null) wrfile.Write(str + ": ");
                }
                else
                {
                    // Returns whatever is buffered, which may be a partial line or several lines.
                    line = ((System.IO.Ports.SerialPort)sender).ReadExisting();
                }
                System.Console.Write(line);
                // Flushing after every write keeps the capture file current while the terminal
                // keeps running.
                lock (wrfileLock)
                {
                    if (wrfile != null)
                    {
                        wrfile.Write(line);
                        wrfile.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // A port that goes away during a read ends only this event; the next key sent
                // to it fails and starts the teardown.
                System.Console.WriteLine(ex.Message);
            }
            finally
            {
            }

        }

        static void Main(string[] args)
        {
            // Replaced by the port created inside the session loop before it is used.
            System.IO.Ports.SerialPort port = new System.IO.Ports.SerialPort();
            if (args.Length == 0)
            {
                usage();
                return;
            }
            try
            {
                Boolean portFound = false;
                string[] names = System.IO.Ports.SerialPort.GetPortNames();
                for (int i = 0; i < names.Length; i++)
                {
                    var name = names[i];
                    // Port names are compared against the upper-cased argument, so "com3" matches
                    // "COM3".
                    if (name == args[0].ToUpper())
                    {
                        portFound = true;
                        break;
                    }
                }
                // Each pass is one session: wait for the port, open it, run keys until failure,
                // then wait for teardown.
                for (; ; )
                {
                    if (!portFound)
                    {
                        System.Console.WriteLine("Waiting for " + args[0]);
                        System.Console.WriteLine("Hit ESC to quit");
                        for (; ; )
                        {
                            names = System.IO.Ports.SerialPort.GetPortNames();
                            for (int i = 0; i < names.Length; i++)
                            {
                                var name = names[i];
                                if (name == args[0].ToUpper())
                                {
                                    portFound = true;
                                    break;
                                }
                            }
                            if (portFound)
                            {
                                // A short pause after the name appears, before the port is opened.
                                System.Threading.Thread.Sleep(100);
                                break;
                            }
                            // Polling KeyAvailable lets Esc quit without blocking the port scan.
                            if (System.Console.KeyAvailable)
                            {
                                ConsoleKeyInfo key = System.Console.ReadKey(true);
                                if (key.Key == ConsoleKey.Escape)
                                {
                                    return;
                                }
                            }
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                    // Cleared so that after a failed session the loop waits for the port to be
                    // listed again.
                    portFound = false;
                    // Ctrl+C then arrives as a key with KeyChar 3 and is sent to the device
                    // instead of ending the program.
                    System.Console.TreatControlCAsInput = true;
                    try
                    {
                        port = new System.IO.Ports.SerialPort(args[0]  ,
                                115200                                 ,
                                System.IO.Ports.Parity.None            ,
                                8                                      ,
                                System.IO.Ports.StopBits.One)          ;
                        port.PortName      = args[0];
                        // The optional second argument sets the baud rate. A non-numeric value
                        // such as "abc" throws here, is caught below, and leads into the teardown
                        // wait.
                        port.BaudRate      = args.Length > 1 ? int.Parse(args[1]) : 115200;
                        port.Parity        = System.IO.Ports.Parity.None;
                        port.DataBits      = 8;
                        port.StopBits      = System.IO.Ports.StopBits.One;
                        // An infinite timeout makes packet-mode ReadLine wait however long a line
                        // takes.
                        port.ReadTimeout   = System.IO.Ports.SerialPort.InfiniteTimeout;
                        port.DtrEnable     = false;
                        port.Handshake     = System.IO.Ports.Handshake.None;
                        port.ReadBufferSize  = 20 * 1024;
                        port.WriteBufferSize = 4 * 1024;
                        System.Console.WriteLine("Opening " + port.PortName  + 
                                                 " @ " + port.BaudRate       +
                                                 " baud");
                        port.Open();
                        // The handler is attached only after Open succeeds.
                        port.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(dataReady);
                        for (; ; )
                        {
                            // Intercepting keys stops local echo, so what appears on screen comes
                            // only from the device.
                            ConsoleKeyInfo key = System.Console.ReadKey(true);
                            switch (key.Key)
                            {
                                case ConsoleKey.F1: { usage()       ; break; }
                                case ConsoleKey.F2: { setCapture()  ; break; }
                                case ConsoleKey.F4: { togglePacketMode(); break; }

                                case ConsoleKey.F5: {
                                    sendFile();
                                    if (rdfile != null)
                                    {
                                        // A single Read of at most 2 MiB is sent as raw bytes.
                                        // Read may return fewer bytes, and any part of a file
                                        // beyond the bytes it returns is not sent.
                                        var data = new byte[2*1024*1024];
                                        var bytes = rdfile.BaseStream.Read(data, 0, 2 * 1024 * 1024);
                                        port.Write(data, 0, bytes);
                                    }
                                    break;
                                }
                                default:
                                    {
                                        // Keys with no character, such as arrows or unused
                                        // function keys, have KeyChar 0 and are ignored.
                                        if (key.KeyChar == 0)
                                        {
                                            break;
                                        }
                                        String str = new String(key.KeyChar, 1);
                                        // Write(string) encodes the character with the port's
                                        // Encoding before sending.
                                        port.Write(str);
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while opening, writing or parsing arguments ends the session
                        // here.
                        System.Console.Write(e.Message);
                        System.Console.WriteLine("Waiting for port to teardown");
                        try
                        {
                            // Errors from disposing a port that has already vanished are ignored.
                            port.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        // Polls until the port name is no longer listed, so the outer loop does
                        // not reopen a stale port. Esc quits during the wait.
                        for (; ; )
                        {
                            Boolean stillPresent = false;
                            names = System.IO.Ports.SerialPort.GetPortNames();
                            for (int i = 0; i < names.Length; i++)
                            {
                                var name = names[i];
                                if (name == args[0].ToUpper())
                                {
                                    stillPresent = true;
                                    break;
                                }
                            }
                            if (!stillPresent)
                                break;
                            if (System.Console.KeyAvailable && System.Console.ReadKey(true).Key == ConsoleKey.Escape)
                                return;
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                }
            }
            finally
            {
            }
        }
    }
}
