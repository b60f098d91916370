/*
 * Unit tests with xUnit check the translator's core rules: how MIDI messages are packed, matched
 * and translated, LaunchPad colour names and the pad conversion table, wildcard port lookup,
 * retrying a port that failed to open, skipping a page of a foreign type, and errors when loading
 * the configuration. Several tests look up ports named "LaunchPad" and "Translated" through
 * MidiManager, so they rely on the port folder the constructor touches.
 */
using System;
using System.IO;
using System.Xml;
using MidiKeyboardTranslator;
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.LaunchPad;
using MidiKeyboardTranslator.Midi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A page of another kind than the LaunchPad's.
    /// </summary>
    public class PlainPage : GenericPage<LaunchPadButton>
    {
        public PlainPage() : base(null) { }
    }

    /// <summary>
    /// The rules the program's jobs rest on.
    /// </summary>
    public class ProgramRules
    {
        /// <summary>
        /// MidiManager reads the ports once, on first use, so the port folder is made before any test here.
        /// </summary>
        public ProgramRules()
        {
            Assert.NotNull(MidiPorts.Dir);
        }

        [Fact]
        public void MidiDataPacksMatchesAndTranslates()
        {
            MidiData note = new MidiData(1, EMidiType.Note_On, 60, 127);
            // Packing puts status in the low byte, then key, then data: Note_On 0x90 with channel
            // 1 gives 0x91, key 60 gives 0x3C and data 127 gives 0x7F, so the result is 0x7F3C91.
            Assert.Equal(0x7F3C91, note.getMessage());
            // Unpacking 0x14B0 reverses this: status 0xB0 is Control_Change on channel 0, key
            // 0x14, and the missing high byte makes data 0.
            MidiData unpacked = new MidiData(0x14B0);
            Assert.Equal(EMidiType.Control_Change, unpacked.Type);
            Assert.Equal((byte)0, unpacked.Channel);
            Assert.Equal((byte)0x14, unpacked.Key);
            Assert.Equal((byte)0, unpacked.Data);

            // Null fields act as wildcards, so this pattern accepts any Note_On with key 60
            // whatever its channel or data; a different key or type fails.
            MidiData pattern = new MidiData(null, EMidiType.Note_On, 60, null);
            Assert.True(pattern.Match(note));
            Assert.False(pattern.Match(new MidiData(1, EMidiType.Note_On, 61, 127)));
            Assert.False(pattern.Match(unpacked));

            // Translate keeps the note's fields and replaces only the non-null ones, so channel 5
            // turns status 0x91 into 0x95.
            Assert.Equal(0x7F3C95, new MidiData(5, null, null, null).Translate(note).getMessage());
            // The type becomes Control_Change on channel 1 (0xB1), and the second argument 0 sets
            // the data byte to 0 instead of the pattern's 9.
            Assert.Equal(0x003CB1, new MidiData(null, EMidiType.Control_Change, null, 9).Translate(note, 0).getMessage());
        }

        [Fact]
        public void ColourNamesLoadBackToTheirForces()
        {
            // Every red and green force pair must load back from its own name.
            foreach (ELaunchPadColorForce red in Enum.GetValues(typeof(ELaunchPadColorForce)))
                foreach (ELaunchPadColorForce green in Enum.GetValues(typeof(ELaunchPadColorForce)))
                {
                    string name = new LaunchPadColor(red, green).getName();
                    LaunchPadColor loaded = new LaunchPadColor();
                    Assert.True(loaded.LoadConfig(name), name);
                    Assert.Equal(red, loaded.Red);
                    Assert.Equal(green, loaded.Green);
                }

            LaunchPadColor color = new LaunchPadColor();
            // Names are accepted in French and without regard to case, and getName prefers a named
            // colour such as red or yellow, falling back to the "Red;Green" form.
            Assert.True(color.LoadConfig("ROUGE"));
            Assert.Equal("red", color.getName());
            Assert.True(color.LoadConfig("low;FULL"));
            Assert.Equal("yellow", color.getName());
            Assert.Equal("Medium;Low", new LaunchPadColor(ELaunchPadColorForce.Medium, ELaunchPadColorForce.Low).getName());
        }

        [Fact]
        public void ColourErrors()
        {
            // Each call fails: an unknown name, three parts, and an unknown force.
            Assert.False(new LaunchPadColor().LoadConfig("pink"));
            Assert.False(new LaunchPadColor().LoadConfig("low;low;low"));
            Assert.False(new LaunchPadColor().LoadConfig("bright;low"));
        }

        [Fact]
        public void ConversionTableMapsPadsToIds()
        {
            // CC 107 is a top round button at x 3, y 0 with id 3, while note 24 is a grid pad at x
            // 8, y 2 with id 25, and note 9 has no entry.
            LaunchPadConvertionElement round = LaunchPadConvertionTable.get_element_by_data(new MidiData(0, EMidiType.Control_Change, 107, 127));
            Assert.Equal(new[] { 3, 0, 3 }, new[] { round.x, round.y, round.id });
            LaunchPadConvertionElement pad = LaunchPadConvertionTable.get_element_by_data(new MidiData(0, EMidiType.Note_On, 24, 0));
            Assert.Equal(new[] { 8, 2, 25 }, new[] { pad.x, pad.y, pad.id });
            Assert.Null(LaunchPadConvertionTable.get_element_by_data(new MidiData(0, EMidiType.Note_On, 9, 127)));

            // Id 79 is the last entry, at (8,8) with key 120, so id 80 is out of range.
            LaunchPadConvertionElement last = LaunchPadConvertionTable.get_element_by_id(79);
            Assert.Equal(new[] { 8, 8 }, new[] { last.x, last.y });
            Assert.Equal((byte)120, last.data.Key);
            Assert.Null(LaunchPadConvertionTable.get_element_by_id(80));
        }

        [Fact]
        public void PortsAreFoundByWildcardIgnoringCase()
        {
            // In this pattern, * becomes .*, ? becomes ., the dot is escaped, and ^ and $ anchor
            // the whole name.
            Assert.Equal("^a.*\\.x.$", Config.WildcardToRegex("a*.x?"));
            Assert.Equal("LaunchPad", MidiManager.getByName(EMidiInterfaceType.Input, "launch*").Name);
            Assert.Equal("Translated", MidiManager.getByName(EMidiInterfaceType.Output, "?RANSLATED").Name);
            // Without a wildcard, the whole name has to match, so a prefix finds nothing.
            Assert.Null(MidiManager.getByName(EMidiInterfaceType.Input, "Launch"));
            XmlDocument xdoc = new XmlDocument();
            Assert.Equal(EInterfaceType.Midi, InterfaceType.getInterfaceType(xdoc.CreateElement("Midi")));
            Assert.Equal(EInterfaceType.Keyboard, InterfaceType.getInterfaceType(xdoc.CreateElement("keyboard")));
        }

        [Fact]
        public void APortThatFailsToOpenIsTriedAgain()
        {
            // Port index 9 is not expected to open, so Send throws and the interface stays
            // unregistered.
            MidiInterface missing = new MidiInterface(EMidiInterfaceType.Output, 9, "Missing");
            MidiData note = new MidiData(0, EMidiType.Note_On, 1, 127);
            Assert.Throws<ArgumentOutOfRangeException>(() => missing.Send(note));
            Assert.False(missing.IsRegistered);
            missing.UnRegisterDevice();
            // A second Send throws again, which shows the open is attempted again rather than
            // skipped.
            Assert.Throws<ArgumentOutOfRangeException>(() => missing.Send(note));
        }

        [Fact]
        public void MessagesSkipAGlobalPageOfAnotherKind()
        {
            MidiInterface source = MidiManager.getByName(EMidiInterfaceType.Input, "LaunchPad");
            GenericMidiDevice<PlainPage> device = new GenericMidiDevice<PlainPage> { MidiSourceIn = source, GlobalPage = new PlainPage() };
            // The test passes if no exception is thrown, because the PlainPage global page is
            // passed over.
            device.ReceivedMidi(source, new MidiData(0, EMidiType.Note_On, 0, 127));
        }

        [Fact]
        public void MissingOrMalformedConfigurationThrows()
        {
            // A random name in the temp folder guarantees the file is missing, and ReloadConfig
            // must not create it.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            Assert.Throws<FileLoadException>(() => DeviceManager.ReloadConfig(missing));
            Assert.False(File.Exists(missing));

            // Truncated XML fails to parse, and the XmlException arrives as the inner exception of
            // the FileLoadException.
            File.WriteAllText(missing, "<devices><device type=\"LaunchPad\">");
            FileLoadException error = Assert.Throws<FileLoadException>(() => DeviceManager.ReloadConfig(missing));
            Assert.IsType<XmlException>(error.InnerException);
        }
    }
}
