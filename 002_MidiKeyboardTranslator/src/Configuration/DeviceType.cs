/*
 * Maps a device to its EDeviceType, either from the case-insensitive "type" attribute of a
 * configuration node or from the runtime class of a loaded Device; anything not recognised becomes
 * Unknow.
 */
using System;
using System.Xml;

namespace MidiKeyboardTranslator.Configuration
{
    public static class DeviceType
    {
        public static EDeviceType getDeviceType(XmlNode xml)
        {
            string type = xml.Attributes["type"].Value.ToLower();
            switch (type)
            {
                case "launchpad": return EDeviceType.LaunchPad;
                default: return EDeviceType.Unknow;
            }
        }

        public static EDeviceType getDeviceType(Device device)
        {
            if (device is LaunchPad.LaunchPadDevice)
                return EDeviceType.LaunchPad;
            return EDeviceType.Unknow;
        }
    }
}
