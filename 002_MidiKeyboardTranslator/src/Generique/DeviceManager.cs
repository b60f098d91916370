/*
 * Holds the process-wide list of configured devices, rebuilds it from an XML file, writes it back,
 * and fans incoming MIDI messages out to the devices. ReloadConfig first disposes the current
 * devices, then creates one device per "device" node, loads its settings from that node and resets
 * it. SaveConfig writes the same layout: a "devices" root with one typed "device" element per list
 * entry, filled by each device's own SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MidiKeyboardTranslator.Configuration;
using System.Xml;
using Lantelix.DataManager.XML;
using System.Windows;
using MidiKeyboardTranslator.Midi;

namespace MidiKeyboardTranslator.Generique
{
    public static class DeviceManager
    {
        /// <summary>
        /// Shared static state: ReloadConfig and Dispose empty it, and ReceivedMidi walks it in
        /// insertion order.
        /// </summary>
        private static List<Device> device_list = new List<Device>();
        public static List<Device> DeviceList
        {
            get { return DeviceManager.device_list; }
            set { DeviceManager.device_list = value; }
        }

        /// <summary>
        /// Remplace la liste des devices avec les devices contenus dans le fichier de configuration
        /// </summary>
        /// <param name="filename"></param>
        public static void ReloadConfig(String filename)
        {
            // Dispose runs first, calling MidiManager.UnRegisterDevices and emptying the list
            // before any new device is built.
            Dispose();
            XmlLoader xml = new XmlLoader(Configuration.Config.getLocalPath(filename));
            XmlNodeList device_nodes = xml.GetNodes("device");

            device_list.Clear();

            foreach (XmlNode device_node in device_nodes)
            {
                EDeviceType type = DeviceType.getDeviceType(device_node);
                Device device = null;
                switch (type)
                {
                    case EDeviceType.LaunchPad: device = new LaunchPad.LaunchPadDevice(); break;
                    default: Configuration.Config.XmlError(xml, device_node, "Device inconnu"); break;
                }
                // Each device reads a loader rooted at its own node, and Reset runs only after the
                // device has been added to the list.
                device.LoadConfig(new XmlLoader(xml, device_node));
                device_list.Add(device);

                device.Reset();
            }
        }

        public static void SaveConfig(String filename)
        {
            XmlDocument xdoc = new XmlDocument();

            XmlDeclaration decl = xdoc.CreateXmlDeclaration("1.0", null, null);
            decl.Encoding = "UTF-8";
            xdoc.InsertBefore(decl, null);

            XmlNode node_device_list = xdoc.CreateNode(XmlNodeType.Element, "devices", null);
            xdoc.InsertBefore(node_device_list, null);
            foreach (Device device in DeviceList)
            {
                XmlNode node_device = xdoc.CreateNode(XmlNodeType.Element, "device", null);
                node_device_list.AppendChild(node_device);

                XmlAttribute type = xdoc.CreateAttribute("type");
                EDeviceType etype = DeviceType.getDeviceType(device);
                switch (etype)
                {
                    // The attribute gets the enum name, e.g. "LaunchPad", which
                    // getDeviceType(XmlNode) reads back after lowercasing.
                    case EDeviceType.LaunchPad: type.Value = etype.ToString(); break;
                    default: break;
                }
                node_device.Attributes.Append(type);
                node_device_list.AppendChild(node_device);
                device.SaveConfig(node_device, xdoc);
            }

            xdoc.Save(Configuration.Config.getLocalPath(filename));
        }

        public static void ReceivedMidi(MidiInterface Interface, MidiData Data)
        {
            // Only devices implementing IMidiNotify receive the message; the others are skipped.
            foreach (Device dev in device_list)
                if (dev is IMidiNotify)
                    (dev as IMidiNotify).ReceivedMidi(Interface, Data);
        }

        public static void Dispose()
        {
            MidiManager.UnRegisterDevices();
            device_list.Clear();
        }
    }
}
