using System;
using System.Collections.Generic;
using Sanford.Multimedia.Midi;
using System.Text.RegularExpressions;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.Midi
{
    /// <summary>
    /// Gère la liste des périphériques Midi connéctés au système
    /// </summary>
    public static class MidiManager
    {
        private static List<MidiInterface> input_devices;
        /// <summary>
        /// Liste des périphériques midi virtuel d'entrée
        /// </summary>
        public static List<MidiInterface> InputDevices { get { return input_devices; } }

        private static List<MidiInterface> output_devices;
        /// <summary>
        /// Liste des périphériques midi virtuel de sortie
        /// </summary>
        public static List<MidiInterface> OutputDevices { get { return output_devices; } }
        
        private static Dictionary<EMidiInterfaceType, List<MidiInterface>> devices;

        static MidiManager()
        {
            input_devices = new List<MidiInterface>();
            output_devices = new List<MidiInterface>();
            devices = new Dictionary<EMidiInterfaceType, List<MidiInterface>>();

            /* Analyse les ports midi */
            Dictionary<int, string> input_list = InputDevice.GetDeviceList();
            Dictionary<int, string> output_list = OutputDeviceBase.GetDeviceList();

            /* Créer les classes d'interfaces midi */
            foreach (KeyValuePair<int, string> inputs in input_list)
            {
                MidiInterface input = new MidiInterface(EMidiInterfaceType.Input, inputs.Key, inputs.Value);
                // Only inputs get a handler, and every message is routed to DeviceManager.
                input.ChannelMessageReceived += new EventHandler<ChannelMessageEventArgs>(input_device_ChannelMessageReceived);
                input_devices.Add(input);
            }
            foreach (KeyValuePair<int, string> outputs in output_list)
                output_devices.Add(new MidiInterface(EMidiInterfaceType.Output, outputs.Key, outputs.Value));

            /* Enregistre tout les interfaces midi */
            devices.Add(EMidiInterfaceType.Input, input_devices);
            devices.Add(EMidiInterfaceType.Output, output_devices);
        }

        /// <summary>
        /// Retrouve l'interface correspondant au nom fournit en entrée
        /// </summary>
        /// <param name="type">Type d'interface midi</param>
        /// <param name="name">Nom de l'interface midi</param>
        /// <returns>L'interface trouvée est renvoyée, si rien ne correspond, alors null est renvoyée</returns>
        public static MidiInterface getByName(EMidiInterfaceType type, string name)
        {
            // The pattern is not anchored, so it can match part of a name. The first port in
            // enumeration order wins.
            Regex reg = new Regex(Configuration.Config.WildcardToRegex(name.ToLower()));
            // devices only holds Input and Output lists, so any other type throws
            // KeyNotFoundException.
            foreach (MidiInterface mi in devices[type])
            {
                Match m = reg.Match(mi.Name.ToLower());
                if (m.Success) return mi;
            }
            return null;
        }

        /// <summary>
        /// Retrouve l'interface correspondant à l'identifiant fournit en entrée
        /// </summary>
        /// <param name="type">Type d'interface midi</param>
        /// <param name="id">Identifiant de l'interface midi</param>
        /// <returns>L'interface trouvée est renvoyée, si rien ne correspond, alors null est renvoyée</returns>
        public static MidiInterface getById(EMidiInterfaceType type, int id)
        {
            foreach (MidiInterface mi in devices[type])
                if (mi.Id == id) return mi;
            return null;
        }

        /// <summary>
        /// Désenregistre tout les périphériques
        /// </summary>
        public static void UnRegisterDevices()
        {
            foreach (KeyValuePair<EMidiInterfaceType, List<MidiInterface>> list in devices)
                foreach (MidiInterface mi in list.Value)
                    mi.UnRegisterDevice();
        }

        /// <summary>
        /// Callback de réception de message venant du périphérique midi
        /// </summary>
        private static void input_device_ChannelMessageReceived(object sender, ChannelMessageEventArgs e)
        {
            // The command byte is shifted right by four so the high nibble becomes EMidiType, e.g.
            // 0x90 gives 9.
            DeviceManager.ReceivedMidi(sender as MidiInterface, new MidiData((byte)e.Message.MidiChannel, (EMidiType)((int)e.Message.Command >> 4), (byte)e.Message.Data1, (byte)e.Message.Data2));
        }
    }
}
