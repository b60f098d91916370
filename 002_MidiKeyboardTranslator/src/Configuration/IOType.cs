/*
 * Turns a configuration element's name, compared case-insensitively, into an EIOType: "MidiButton"
 * elements become MidiButton and every other name becomes Unknow.
 */
using System;
using System.Xml;
using Lantelix.DataManager.XML;

namespace MidiKeyboardTranslator.Configuration
{
    public static class IOType
    {
        public static EIOType getIOType(XmlNode xml)
        {
            String element_name = xml.Name.ToLower();
            switch (element_name)
            {
                case "midibutton": return EIOType.MidiButton;
                default: return EIOType.Unknow;
            }
        }
    }
}
