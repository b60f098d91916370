/*
 * Maps an XML node's element name, compared case-insensitively, to an input kind: "button" or
 * "fader", with every other name giving Unknow.
 */
using System;
using System.Xml;

namespace MidiKeyboardTranslator.Configuration
{
    public static class InputType
    {
        public static EInputType getInputType(XmlNode xml)
        {
            switch (xml.Name.ToLower())
            {
                case "button":
                    return EInputType.Button;
                case "fader":
                    return EInputType.Fader;
            }
            return EInputType.Unknow;
        }
    }
}
