/*
 * Xunit facts that run the MIDI program on the sample config.xml through DeviceManager and the
 * file-based ports. The constructor reloads the configuration for each fact and records the twelve
 * lighting lines sent to the LaunchPad output, and Dispose releases the ports, so every fact
 * starts from a freshly loaded device. Presses are hex lines appended to the LaunchPad or
 * Translated input file, and replies are read back from the output files of the same names.
 * MidiPorts.After waits for lighting lines, while Translated only collects what reached the
 * Translated output during its action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantelix.DataManager.XML;
using MidiKeyboardTranslator;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.LaunchPad;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's jobs with the sample config.xml, through DeviceManager and the stand-in ports.
    /// </summary>
    public class ProgramJobs : IDisposable
    {
        readonly List<string> loaded;

        public ProgramJobs()
        {
            // The load is expected to send twelve lines; After waits for them, then a little
            // longer for any extra.
            loaded = MidiPorts.After("LaunchPad", 12, () => DeviceManager.ReloadConfig(MidiPorts.Config));
        }

        public void Dispose()
        {
            DeviceManager.Dispose();
        }

        /// <summary>
        /// Single throws unless the configuration gave exactly one device.
        /// </summary>
        static LaunchPadDevice Device { get { return (LaunchPadDevice)DeviceManager.DeviceList.Single(); } }

        /// <summary>
        /// Translated does not wait itself, so callers pass an action that waits through
        /// MidiPorts.After.
        /// </summary>
        static List<string> Translated(Action action)
        {
            int start = MidiPorts.Lines("out", "Translated").Count;
            action();
            return MidiPorts.Lines("out", "Translated").Skip(start).ToList();
        }

        [Fact]
        public void LoadsTheSampleAndLightsTheGlobalAndFirstPage()
        {
            LaunchPadDevice device = Device;
            Assert.Equal("LaunchPad", device.MidiSourceIn.Name);
            Assert.Equal("LaunchPad", device.MidiSourceOut.Name);
            Assert.Equal("Translated", device.MidiTranslatedIn.Name);
            Assert.Equal("Translated", device.MidiTranslatedOut.Name);
            Assert.True(device.MidiSourceIn.IsRegistered);
            Assert.Equal(6, device.GlobalPage.ButtonList.Count);
            Assert.Equal(new[] { 2, 1 }, device.PageList.Select(p => p.ButtonList.Count));
            Assert.Equal(0, device.SelectedPageIndex);

            LaunchPadButton push = device.PageList[0].ButtonList[0];
            Assert.Equal(EButtonPressMode.Push, push.Mode);
            Assert.Equal("red", push.ColorOn.Color.getName());
            Assert.Equal("red_low", push.ColorOff.Color.getName());
            MidiData target = ((MidiButtonData)push.Destination.IoList[0]).ButtonPattern;
            Assert.Equal((byte)1, target.Channel);
            Assert.Equal((byte)60, target.Key);
            LaunchPadButton switched = device.PageList[0].ButtonList[1];
            Assert.Equal(EButtonPressMode.Switch, switched.Mode);
            Assert.True(switched.ColorOn.Flash);
            Assert.Equal(ESpecialFunction.PageUp, device.GlobalPage.ButtonList[0].ButtonFunction);

            // The last two lines light keys 00 and 01, the two pads of the first page that the
            // press facts use.
            Assert.Equal(new[] { "B0 00 00", "B0 00 28", "B0 68 3C", "90 08 3F", "B0 68 3C", "B0 69 0C",
                "B0 6E 0D", "B0 6F 1D", "90 08 3F", "90 18 0C", "90 00 0D", "90 01 1C" }, loaded);

            // Loading again on the same device replaces its global page.
            LaunchPadPage global = device.GlobalPage;
            XmlLoader xml = new XmlLoader(MidiPorts.Config);
            // Only the device element is loaded here, through a loader rooted at it.
            device.LoadConfig(new XmlLoader(xml, xml.GetNode("device")));
            Assert.NotSame(global, device.GlobalPage);
            Assert.Equal(6, device.GlobalPage.ButtonList.Count);
        }

        [Fact]
        public void PushPadSendsItsTargetWhileHeld()
        {
            List<string> lit = null;
            // Key 00 is the push pad; its target, channel 1 and key 60, goes out as 91 3C, with
            // velocity 7F on press and 00 on release, and the pad is relit each time.
            Assert.Equal(new[] { "91 3C 7F" }, Translated(() => lit = MidiPorts.After("LaunchPad", 1, () => MidiPorts.Press("LaunchPad", "90 00 7F"))));
            Assert.Equal(new[] { "90 00 0F" }, lit);
            Assert.Equal(new[] { "91 3C 00" }, Translated(() => lit = MidiPorts.After("LaunchPad", 1, () => MidiPorts.Press("LaunchPad", "90 00 00"))));
            Assert.Equal(new[] { "90 00 0D" }, lit);
        }

        [Fact]
        public void SwitchPadTogglesOnEachPress()
        {
            List<string> lit = null;
            // The switch pad sends on the first press and lights two lines, as its on colour
            // flashes.
            Assert.Equal(new[] { "B1 14 7F" }, Translated(() => lit = MidiPorts.After("LaunchPad", 2, () => MidiPorts.Press("LaunchPad", "90 01 7F"))));
            Assert.Equal(new[] { "90 01 0C", "90 01 30" }, lit);
            // Releasing a switch pad sends nothing and lights nothing.
            Assert.Empty(Translated(() => lit = MidiPorts.After("LaunchPad", 0, () => MidiPorts.Press("LaunchPad", "90 01 00"))));
            Assert.Empty(lit);
            // The second press turns the target off with 00.
            Assert.Equal(new[] { "B1 14 00" }, Translated(() => lit = MidiPorts.After("LaunchPad", 1, () => MidiPorts.Press("LaunchPad", "90 01 7F"))));
            Assert.Equal(new[] { "90 01 1C" }, lit);
        }

        [Fact]
        public void TranslatedInputLightsTheMatchingPad()
        {
            List<string> lit = null;
            // A message arriving on the Translated input lights the matching pad and sends nothing
            // back out.
            Assert.Empty(Translated(() => lit = MidiPorts.After("LaunchPad", 1, () => MidiPorts.Press("Translated", "91 3C 7F"))));
            Assert.Equal(new[] { "90 00 0F" }, lit);
        }

        [Fact]
        public void SpecialFunctionsChangeThePageAndRelight()
        {
            // B0 68 moves to page 1, and the last lighting line shows pad 00 in its page-1 off
            // state.
            List<string> lit = MidiPorts.After("LaunchPad", 11, () => MidiPorts.Press("LaunchPad", "B0 68 7F"));
            Assert.Equal(1, Device.SelectedPageIndex);
            Assert.Equal("90 00 0C", lit.Last());
            // On page 1 the same pad 00 sends its own target, key 3E.
            Assert.Equal(new[] { "91 3E 7F" }, Translated(() => MidiPorts.After("LaunchPad", 1, () => MidiPorts.Press("LaunchPad", "90 00 7F"))));

            MidiPorts.After("LaunchPad", 11, () => MidiPorts.Press("LaunchPad", "B0 69 7F"));
            Assert.Equal(0, Device.SelectedPageIndex);
            // Pads 18 and 08 on the global page also switch pages.
            MidiPorts.After("LaunchPad", 11, () => MidiPorts.Press("LaunchPad", "90 18 7F"));
            Assert.Equal(1, Device.SelectedPageIndex);
            MidiPorts.After("LaunchPad", 12, () => MidiPorts.Press("LaunchPad", "90 08 7F"));
            Assert.Equal(0, Device.SelectedPageIndex);

            // Reset and Refresh act on the global page that holds them: its pads are lit again.
            Assert.Equal(new[] { "B0 68 3C", "B0 69 0C", "B0 6E 0D", "B0 6F 1D", "90 08 3F", "90 18 0C" },
                MidiPorts.After("LaunchPad", 6, () => MidiPorts.Press("LaunchPad", "B0 6E 7F")));
            // Refresh also relights the six global pads.
            Assert.Equal(6, MidiPorts.After("LaunchPad", 6, () => MidiPorts.Press("LaunchPad", "B0 6F 7F")).Count);
        }

        [Fact]
        public void SavedConfigurationLoadsBackTheSame()
        {
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            DeviceManager.SaveConfig(first);
            DeviceManager.ReloadConfig(first);
            DeviceManager.SaveConfig(second);
            // Saving what was loaded from a save gives the same text, so the round trip keeps
            // everything.
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            Assert.Equal(new[] { 2, 1 }, Device.PageList.Select(p => p.ButtonList.Count));
            Assert.Equal("green", Device.PageList[0].ButtonList[1].ColorOn.Color.getName());

            // A button given without colours is dark, and saved so.
            File.WriteAllText(first, File.ReadAllText(MidiPorts.Config).Replace("<on color=\"red\" /><off color=\"red_low\" />", ""));
            DeviceManager.ReloadConfig(first);
            DeviceManager.SaveConfig(second);
            DeviceManager.ReloadConfig(second);
            // The colourless button reloads with its on colour named "off".
            Assert.Equal("off", Device.PageList[0].ButtonList[0].ColorOn.Color.getName());
        }

        [Fact]
        public void EditedPadComesBackAfterSaving()
        {
            LaunchPadButton pad = Device.PageList[1].ButtonList[0];
            // Each edited field is set in memory only, then saved and reloaded to check it
            // survives.
            pad.ButtonFunction = ESpecialFunction.Page1;
            pad.Mode = EButtonPressMode.Switch;
            // LoadConfig answers true when the colour name is known.
            Assert.True(pad.ColorOn.Color.LoadConfig("yellow"));
            pad.ColorOn.Flash = true;
            pad.ColorOn.FlashColor = new LaunchPadColor(ELaunchPadColorForce.Low);
            Assert.True(pad.ColorOff.Color.LoadConfig("green_medium"));
            string file = Path.GetTempFileName();
            DeviceManager.SaveConfig(file);
            DeviceManager.ReloadConfig(file);

            pad = Device.PageList[1].ButtonList[0];
            Assert.Equal(ESpecialFunction.Page1, pad.ButtonFunction);
            Assert.Equal(EButtonPressMode.Switch, pad.Mode);
            Assert.Equal("yellow", pad.ColorOn.Color.getName());
            Assert.True(pad.ColorOn.Flash);
            Assert.Equal("low", pad.ColorOn.FlashColor.getName());
            Assert.Equal("green_medium", pad.ColorOff.Color.getName());
        }

        [Fact]
        public void DisposeReleasesThePorts()
        {
            LaunchPadDevice device = Device;
            DeviceManager.Dispose();
            // Dispose empties the device list and unregisters the ports.
            Assert.Empty(DeviceManager.DeviceList);
            Assert.False(device.MidiSourceIn.IsRegistered);
            Assert.False(device.MidiTranslatedOut.IsRegistered);
            // After a count of 0 still waits its short pause, and no lighting comes back from a
            // released device.
            Assert.Empty(MidiPorts.After("LaunchPad", 0, () => MidiPorts.Press("LaunchPad", "90 00 7F")));
        }
    }
}
