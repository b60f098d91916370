/*
 * Describes one MIDI button as a pattern of message type, channel and key, read from and written
 * to a "MidiButton" XML element. LoadConfig fills the fields present on the element and takes the
 * others from an optional reference button, so a configuration can state only what differs;
 * SaveConfig writes only the fields that differ from that same reference. Match compares incoming
 * messages against the pattern, where an unset field accepts any value.
 */
using System;
using System.Linq;
using MidiKeyboardTranslator.Configuration;
using Lantelix.DataManager.XML;
using System.Xml;

namespace MidiKeyboardTranslator.Generique
{
    public class MidiButtonData : IODataDevice
    {
        /// <summary>
        /// LoadConfig builds this pattern with Data left null, so a loaded button matches a message
        /// whatever its data byte.
        /// </summary>
        private MidiData button_pattern = null;
        public MidiData ButtonPattern
        {
            get { return button_pattern; }
            set { button_pattern = value; }
        }

        public MidiButtonData()
        {
            // Construit une valeur vide
        }

        public override void LoadConfig(MidiButtonData reference, XmlLoader xml)
        {
            EMidiType? type = null;
            byte? channel = null;
            byte? key = null;
            foreach (XmlAttribute attribute in xml.Root.Attributes)
            {
                string value = attribute.Value;
                byte bvalue;
                // Parsed once per attribute; channel and key use the byte, while type uses it only
                // when the text is not an enum name.
                bool success = byte.TryParse(value, out bvalue);
                switch (attribute.Name.ToLower())
                {
                    case "type":
                        try
                        {
                            // Case-insensitive, so "cc", "NOn" or "Note_On" all work; Enum.Parse
                            // also takes a plain number such as "9", and a number with no member
                            // goes through the catch, where it is kept as the raw byte.
                            type = (EMidiType)Enum.Parse(typeof(EMidiType), value, true);
                            if (!Enum.IsDefined(typeof(EMidiType), type)) throw new ArgumentOutOfRangeException("type");
                        }
                        catch (Exception)
                        {
                            if (success)
                                type = (EMidiType)bvalue;
                            else
                                Config.XmlError(xml, attribute);
                        }
                        break;
                    case "channel":
                        if (!success)
                            Config.XmlError(xml, attribute);
                        if (bvalue <= 0 || bvalue > 16)
                            Config.XmlError(xml, attribute, "Le numéro de Channel doit être compris entre 1 et 16");
                        // Stored zero-based: channel="10" becomes 9, and SaveConfig adds 1 back
                        // when writing.
                        channel = (byte)(bvalue - 1);
                        break;
                    case "key":
                        if (!success)
                            Config.XmlError(xml, attribute);
                        key = bvalue;
                        break;
                    default: Config.XmlError(xml, attribute, "Attribut inconnu"); break;
                }
            }

            // Missing attributes inherit from the reference pattern; with no reference they stay
            // null and match anything.
            if (reference != null)
            {
                if (channel == null)
                    channel = reference.ButtonPattern.Channel;
                if (type == null)
                    type = reference.ButtonPattern.Type;
                if (key == null)
                    key = reference.ButtonPattern.Key;
            }
            button_pattern = new MidiData(channel, type, key, null);
        }

        public override void SaveConfig(MidiButtonData reference, XmlNode xml_io, XmlDocument xdoc)
        {
            XmlNode xml_midi_button = xdoc.CreateElement("MidiButton");

            #region Type_Message
            // Each field is written only when set and different from the reference, so reloading
            // with the same reference rebuilds the same pattern; Type is written as an enum name,
            // which the case-insensitive parse reads back.
            if (ButtonPattern.Type != null && (reference == null || ButtonPattern.Type != reference.ButtonPattern.Type))
            {
                XmlAttribute xml_type = xdoc.CreateAttribute("Type");
                xml_type.Value = ButtonPattern.Type.ToString();
                xml_midi_button.Attributes.Append(xml_type);
            }
            #endregion
            #region Canal_Message
            if (ButtonPattern.Channel != null && (reference == null || ButtonPattern.Channel != reference.ButtonPattern.Channel))
            {
                XmlAttribute xml_channel = xdoc.CreateAttribute("Channel");
                // Converts back to the 1 to 16 range, e.g. a stored 0 is written as "1".
                xml_channel.Value = (ButtonPattern.Channel + 1).ToString();
                xml_midi_button.Attributes.Append(xml_channel);
            }
            #endregion
            #region Key_Message
            if (ButtonPattern.Key != null && (reference == null || ButtonPattern.Key != reference.ButtonPattern.Key))
            {
                XmlAttribute xml_key = xdoc.CreateAttribute("Key");
                xml_key.Value = ButtonPattern.Key.ToString();
                xml_midi_button.Attributes.Append(xml_key);
            }
            #endregion
            #region Data_Message
            if (ButtonPattern.Data != null && (reference == null || ButtonPattern.Data != reference.ButtonPattern.Data))
            {
                XmlAttribute xml_data = xdoc.CreateAttribute("Data");
                xml_data.Value = ButtonPattern.Data.ToString();
                xml_midi_button.Attributes.Append(xml_data);
            }
            #endregion
            xml_io.AppendChild(xml_midi_button);
        }

        /// <summary>
        /// Delegates to MidiData.Match, which compares a field only when both sides have it, so
        /// null pattern fields act as wildcards.
        /// </summary>
        public override bool Match(MidiData Data)
        {
            return button_pattern.Match(Data);
        }

        public override void Send(int value)
        {
        }
    }
}
