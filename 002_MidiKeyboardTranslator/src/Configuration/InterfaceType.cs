/*
 * Maps an XML node's element name, lower-cased, to an interface kind: "midi" or "keyboard", with
 * any other name giving EInterfaceType.Unknow.
 */
using System;
using System.Xml;

namespace MidiKeyboardTranslator.Configuration
{
    public static class InterfaceType
    {
        public static EInterfaceType getInterfaceType(XmlNode xml)
        {
            switch (xml.Name.ToLower())
            {
                case "midi":
                    return EInterfaceType.Midi;
                case "keyboard":
                    return EInterfaceType.Keyboard;
                default:
                    return EInterfaceType.Unknow;
            }
        }
    }
}
