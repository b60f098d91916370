/*
 * One LED appearance for a Launchpad pad: a colour and, optionally, a flash colour. It is read
 * from and written to the attributes of an "on" or "off" element, and SendColor turns it into one
 * or two MIDI messages on the device's source output, each with a velocity byte built from the
 * colour's green and red levels.
 */
using System;
using System.Linq;
using System.Xml;
using MidiKeyboardTranslator.Configuration;
using Lantelix.DataManager.XML;
using MidiKeyboardTranslator.Generique;

namespace MidiKeyboardTranslator.LaunchPad
{
    public class LaunchPadButtonColor
    {
        private LaunchPadColor color = new LaunchPadColor(ELaunchPadColorForce.Off);
        public LaunchPadColor Color
        {
            get { return color; }
            set { color = value; }
        }

        private Boolean flash = false;
        public Boolean Flash
        {
            get { return flash; }
            set { flash = value; }
        }

        private LaunchPadColor flashcolor = new LaunchPadColor(ELaunchPadColorForce.Off);
        public LaunchPadColor FlashColor
        {
            get { return flashcolor; }
            set { flashcolor = value; }
        }

        public void LoadConfig(XmlLoader xml)
        {
            foreach (XmlAttribute attribute in xml.Root.Attributes)
            {
                String name = attribute.Name.ToLower();
                String value = attribute.Value;
                switch (name)
                {
                    case "color":
                        if (!color.LoadConfig(value))
                            Config.XmlError(xml, attribute, "Usage: off/red/green/yellow/low/medium ou [red];[green] avec [red] et [green] = off/low/medium/full");
                        break;
                    // Compared after lowercasing and trimming; any value other than 1, on, yes,
                    // true or oui turns flashing off.
                    case "flash": value = value.ToLower().Trim(); flash = value == "1" || value == "on" || value == "yes" || value == "true" || value == "oui"; break;
                    case "flashcolor":
                        if (!flashcolor.LoadConfig(value))
                            Config.XmlError(xml, attribute, "Usage: off/red/green/yellow/low/medium ou [red];[green] avec [red] et [green] = off/low/medium/full");
                        break;
                    default: Config.XmlError(xml, attribute, "Attribut inconnue"); break;
                }
            }
        }

        public void SaveConfig(XmlNode xml_button, XmlDocument xdoc)
        {
            XmlAttribute color = xdoc.CreateAttribute("color");
            color.Value = Color.getName();
            xml_button.Attributes.Append(color);

            // The flash colour is written only when flashing is on, and on reload a missing
            // flashcolor keeps its Off default.
            if (Flash)
            {
                XmlAttribute flash = xdoc.CreateAttribute("flash");
                flash.Value = "on";
                xml_button.Attributes.Append(flash);

                XmlAttribute flashcolor = xdoc.CreateAttribute("flashcolor");
                flashcolor.Value = FlashColor.getName();
                xml_button.Attributes.Append(flashcolor);
            }
        }

        public void SendColor(LaunchPadDevice device, EMidiType type, byte key)
        {
            byte value = getValue(color);
            // With flashing, the flash colour goes out first with 12 added and the main colour
            // follows without it; without flashing only the main colour is sent, with 12 added.
            // Both messages use channel 0. Example: green 3, red 0 gives 48, sent as 60 when not
            // flashing.
            if (flash)
            {
                device.MidiSourceOut.Send(new MidiData(0, type, key, (byte)(getValue(flashcolor) + 12)));
            }
            value += (byte)(flash ? 0 : 12);
            device.MidiSourceOut.Send(new MidiData(0, type, key, value));
        }

        private byte getValue(LaunchPadColor color)
        {
            // Green fills the high nibble and red the low bits: green 1, red 3 gives 16 + 3 = 19.
            return (byte)(16 * (int)color.Green + (int)color.Red);
        }
    }
}
