/*
 * STAND-IN for the Sanford.Multimedia.Midi library (MIDI ports of the operating system), which no
 * package registry here serves. It holds only the members MidiKeyboardTranslator calls, and its
 * ports are files: the folder named by the environment variable MIDI_PORTS_DIR holds in/ and out/,
 * each file in in/ is an input port and each file in out/ an output port, named after the file,
 * with ids from 0 in name order. A file holds one message a line, its bytes in hex, status first
 * ("90 05 7F"). An output port appends each sent message to its file; an input port, once
 * recording, reads the lines appended to its file after that and raises ChannelMessageReceived for
 * each, until StopRecording or Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Sanford.Multimedia.Midi
{
    /// <summary>
    /// The status high nibble of a channel message, as it stands in the status byte.
    /// </summary>
    public enum ChannelCommand
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        PolyPressure = 0xA0,
        Controller = 0xB0,
        ProgramChange = 0xC0,
        ChannelPressure = 0xD0,
        PitchWheel = 0xE0
    }

    /// <summary>
    /// A channel message packed as status | data1 &lt;&lt; 8 | data2 &lt;&lt; 16.
    /// </summary>
    public class ChannelMessage
    {
        private readonly int message;

        public ChannelMessage(int message)
        {
            this.message = message;
        }

        public ChannelCommand Command { get { return (ChannelCommand)(message & 0xF0); } }
        public int MidiChannel { get { return message & 0x0F; } }
        public int Data1 { get { return (message >> 8) & 0xFF; } }
        public int Data2 { get { return (message >> 16) & 0xFF; } }

        /// <summary>
        /// The message's bytes in hex, status first; program change and channel pressure have one
        /// data byte.
        /// </summary>
        public override string ToString()
        {
            string line = string.Format("{0:X2} {1:X2}", message & 0xFF, Data1);
            if (Command == ChannelCommand.ProgramChange || Command == ChannelCommand.ChannelPressure)
                return line;
            return line + string.Format(" {0:X2}", Data2);
        }

        /// <summary>
        /// Reads a line such as "90 05 7F"; missing data bytes are 0.
        /// </summary>
        public static ChannelMessage Parse(string line)
        {
            string[] bytes = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int message = 0;
            for (int i = 0; i < bytes.Length && i < 3; i++)
                message |= Convert.ToInt32(bytes[i], 16) << (8 * i);
            return new ChannelMessage(message);
        }
    }

    public class ChannelMessageEventArgs : EventArgs
    {
        private readonly ChannelMessage message;

        public ChannelMessageEventArgs(ChannelMessage message)
        {
            this.message = message;
        }

        public ChannelMessage Message { get { return message; } }
    }

    /// <summary>
    /// The port files of one direction ("in" or "out").
    /// </summary>
    internal static class Ports
    {
        public static Dictionary<int, string> GetDeviceList(string direction)
        {
            Dictionary<int, string> list = new Dictionary<int, string>();
            string dir = Folder(direction);
            if (dir == null || !Directory.Exists(dir))
                return list;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            for (int i = 0; i < files.Length; i++)
                list.Add(i, Path.GetFileName(files[i]));
            return list;
        }

        public static string GetPath(string direction, int id)
        {
            Dictionary<int, string> list = GetDeviceList(direction);
            if (!list.ContainsKey(id))
                throw new ArgumentOutOfRangeException("deviceID", "No MIDI " + direction + " port " + id);
            return Path.Combine(Folder(direction), list[id]);
        }

        private static string Folder(string direction)
        {
            string root = Environment.GetEnvironmentVariable("MIDI_PORTS_DIR");
            return root == null ? null : Path.Combine(root, direction);
        }
    }

    public class InputDevice
    {
        private readonly string path;
        private Thread reader;
        private volatile bool recording;

        public event EventHandler<ChannelMessageEventArgs> ChannelMessageReceived;

        public InputDevice(int deviceID)
        {
            path = Ports.GetPath("in", deviceID);
        }

        public static Dictionary<int, string> GetDeviceList()
        {
            return Ports.GetDeviceList("in");
        }

        public void StartRecording()
        {
            if (recording)
                return;
            long start = new FileInfo(path).Length;
            recording = true;
            reader = new Thread(delegate () { Read(start); });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Polls the port file and raises ChannelMessageReceived for each whole line appended
        /// after position.
        /// </summary>
        private void Read(long position)
        {
            string pending = "";
            while (recording)
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    if (stream.Length > position)
                    {
                        byte[] buffer = new byte[stream.Length - position];
                        stream.Position = position;
                        int read = stream.Read(buffer, 0, buffer.Length);
                        position += read;
                        pending += Encoding.ASCII.GetString(buffer, 0, read);
                    }
                }
                int end;
                while (recording && (end = pending.IndexOf('\n')) >= 0)
                {
                    string line = pending.Substring(0, end).Trim();
                    pending = pending.Substring(end + 1);
                    EventHandler<ChannelMessageEventArgs> handler = ChannelMessageReceived;
                    if (line != "" && handler != null)
                        handler(this, new ChannelMessageEventArgs(ChannelMessage.Parse(line)));
                }
                Thread.Sleep(10);
            }
        }

        public void StopRecording()
        {
            recording = false;
            if (reader != null && reader != Thread.CurrentThread)
                reader.Join();
            reader = null;
        }

        public void Close()
        {
            StopRecording();
        }
    }

    public abstract class OutputDeviceBase
    {
        public static Dictionary<int, string> GetDeviceList()
        {
            return Ports.GetDeviceList("out");
        }
    }

    public class OutputDevice : OutputDeviceBase
    {
        private readonly StreamWriter writer;

        public OutputDevice(int deviceID)
        {
            writer = new StreamWriter(new FileStream(Ports.GetPath("out", deviceID), FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete), Encoding.ASCII);
            writer.NewLine = "\n";
        }

        public void Send(ChannelMessage message)
        {
            lock (writer)
            {
                writer.WriteLine(message.ToString());
                writer.Flush();
            }
        }

        public void Close()
        {
            lock (writer)
                writer.Dispose();
        }
    }
}
