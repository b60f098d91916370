using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The MIDI ports are read once, when MidiManager is first used, so every test shares one folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The stand-in's port files: in/ and out/ each hold LaunchPad and Translated.
    /// </summary>
    static class MidiPorts
    {
        public static readonly string Dir = Create();
        public static readonly string Config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");

        static string Create()
        {
            string dir = Path.Combine(Path.GetTempPath(), "midiports-" + Guid.NewGuid().ToString("N"));
            foreach (string direction in new[] { "in", "out" })
            {
                Directory.CreateDirectory(Path.Combine(dir, direction));
                foreach (string port in new[] { "LaunchPad", "Translated" })
                    File.WriteAllText(Path.Combine(dir, direction, port), "");
            }
            Environment.SetEnvironmentVariable("MIDI_PORTS_DIR", dir);
            return dir;
        }

        public static List<string> Lines(string direction, string port)
        {
            using (FileStream stream = new FileStream(Path.Combine(Dir, direction, port), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static void Press(string port, string message)
        {
            using (FileStream stream = new FileStream(Path.Combine(Dir, "in", port), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            using (StreamWriter writer = new StreamWriter(stream))
                writer.Write(message + "\n");
        }

        /// <summary>
        /// The lines an output port receives after an action, once count of them have come and no
        /// more follow for a short while (at most five seconds).
        /// </summary>
        public static List<string> After(string port, int count, Action action)
        {
            int start = Lines("out", port).Count;
            action();
            DateTime end = DateTime.Now.AddSeconds(5);
            List<string> lines;
            while ((lines = Lines("out", port)).Count < start + count && DateTime.Now < end)
                Thread.Sleep(10);
            Thread.Sleep(100);
            return Lines("out", port).Skip(start).ToList();
        }
    }
}
