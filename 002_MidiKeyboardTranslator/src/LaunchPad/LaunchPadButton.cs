/*
 * A Launchpad pad that extends the generic button with one colour for its pressed state and one
 * for its released state. LoadConfig and SaveConfig add "on" and "off" child elements to the base
 * button settings, incoming messages go through ReceivedMidi into the base state change, and
 * UpdateButton then lights the pad by sending the matching colour for every MIDI button in its
 * source list.
 */
using System;
using System.Xml;
using Lantelix.DataManager.XML;
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Midi;

namespace MidiKeyboardTranslator.LaunchPad
{
    public class LaunchPadButton : IOButton
    {
        /// <summary>
        /// Both colours start as the default Off colour, so a button without an "on" child sends
        /// Off when pressed.
        /// </summary>
        private LaunchPadButtonColor color_on = new LaunchPadButtonColor();
        public LaunchPadButtonColor ColorOn
        {
            get { return color_on; }
            set { color_on = value; }
        }

        private LaunchPadButtonColor color_off = new LaunchPadButtonColor();
        public LaunchPadButtonColor ColorOff
        {
            get { return color_off; }
            set { color_off = value; }
        }

        public LaunchPadButton(Page parent)
            : base(parent)
        {
        }

        public override void LoadConfig(Lantelix.DataManager.XML.XmlLoader xml)
        {
            base.LoadConfig(xml);

            if (!xml.Root.HasChildNodes)
                return;

            foreach (XmlNode node in xml.Root.ChildNodes)
            {
                String name = node.Name.ToLower();
                switch (name)
                {
                    case "on":
                        // A fresh colour object per child, so a repeated "on" child replaces the
                        // earlier one instead of merging; children with other names are ignored
                        // here.
                        color_on = new LaunchPadButtonColor();
                        color_on.LoadConfig(new XmlLoader(xml, node));
                        break;
                    case "off":
                        color_off = new LaunchPadButtonColor();
                        color_off.LoadConfig(new XmlLoader(xml, node));
                        break;
                }
            }
        }

        /// <summary>
        /// A button loaded without an "on" or "off" child keeps the default colour (off), which is
        /// saved as such.
        /// </summary>
        public override void SaveConfig(XmlNode xml_button, XmlDocument xdoc)
        {
            base.SaveConfig(xml_button, xdoc);

            XmlNode node_on = xdoc.CreateElement("on");
            ColorOn.SaveConfig(node_on, xdoc);
            xml_button.AppendChild(node_on);

            XmlNode node_off = xdoc.CreateElement("off");
            ColorOff.SaveConfig(node_off, xdoc);
            xml_button.AppendChild(node_off);
        }

        /// <summary>
        /// Traitement du message Midi en fonction du mode Source/Destination.
        /// </summary>
        public virtual void ReceivedMidi(MidiInterface Interface, MidiData Data, bool FromSource)
        {
            // Source-side messages are tested against Source; all others need a non-null
            // Destination that matches. A message failing its test leaves the state untouched.
            if ((FromSource && !Source.Match(Data))
                || !FromSource && (Destination == null || !Destination.Match(Data)))
                return;

            ChangeButtonState(Data, FromSource);
        }

        public virtual void TranslateFromSource(MidiData Data)
        {
        }

        public virtual void TranslateFromTranslated(MidiData Data)
        {
        }

        public override bool UpdateButton()
        {
            // Stops when the base update reports failure, so no colour is sent.
            if (!base.UpdateButton())
                return false;


            // Only pages owned by a LaunchPadDevice send colours; otherwise the method still
            // returns true.
            LaunchPadDevice ldevice = parent.Parent as LaunchPadDevice;
            if (ldevice != null)
            {
                foreach (IODataDevice idata in Source.IoList)
                {
                    if (idata is MidiButtonData)
                    {
                        MidiButtonData midibutton = idata as MidiButtonData;

                        // The pattern's Type and Key must both be set, since their values are read
                        // directly; they become the type and key of the colour message.
                        MidiData pattern = midibutton.ButtonPattern;
                        if (pressed)
                            ColorOn.SendColor(ldevice, pattern.Type.Value, pattern.Key.Value);
                        else
                            ColorOff.SendColor(ldevice, pattern.Type.Value, pattern.Key.Value);
                    }
                }
            }

            return true;
        }
    }
}
