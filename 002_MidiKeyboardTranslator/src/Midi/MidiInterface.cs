/*
 * Wraps one Sanford MIDI device, either an input or an output depending on the type given at
 * construction. The constructor only records type, id and name. The device is opened by
 * RegisterDevice and closed and released by UnRegisterDevice, and is_registered tracks which of
 * the two ran last. An input device's channel messages are re-raised through this object's
 * ChannelMessageReceived event with the wrapper as sender. An output device is fed by Send, which
 * opens it on first use.
 */
using System;

using Sanford.Multimedia.Midi;
using MidiKeyboardTranslator.Generique;

namespace MidiKeyboardTranslator.Midi
{
    public class MidiInterface
    {
        private EMidiInterfaceType type;
        private int id;
        private string name;
        /// <summary>
        /// Non-null only while an Input interface is registered, and set back to null by
        /// UnRegisterDevice.
        /// </summary>
        private InputDevice in_device;
        /// <summary>
        /// Non-null only while an Output interface is registered.
        /// </summary>
        private OutputDevice out_device;
        private bool is_registered;

        public EMidiInterfaceType Type
        {
            get { return type; }
        }
        public int Id
        {
            get { return id; }
        }
        public string Name
        {
            get { return name; }
        }
        public bool IsRegistered
        {
            get { return is_registered; }
            set { is_registered = value; }
        }
        public InputDevice inDevice
        {
            get { return in_device; }
        }
        public OutputDevice outDevice
        {
            get { return out_device; }
        }

        public MidiInterface(EMidiInterfaceType type, int id, string name)
        {
            this.type = type;
            this.id = id;
            this.name = name;
        }

        /// <summary>
        /// Repeated calls do nothing once registered. The flag is set only once the device is
        /// open, so after a failing open the next call tries again.
        /// </summary>
        public void RegisterDevice()
        {
            if (is_registered) { return; }

            switch (type)
            {
                case EMidiInterfaceType.Input:
                    in_device = new InputDevice(id);
                    in_device.ChannelMessageReceived += new EventHandler<ChannelMessageEventArgs>(in_device_ChannelMessageReceived);
                    // Recording must start, otherwise the device raises no ChannelMessageReceived
                    // events.
                    in_device.StartRecording();
                    break;
                case EMidiInterfaceType.Output:
                    out_device = new OutputDevice(id);
                    break;
                default:
                    throw new ArgumentException("Type d'interface non valide");
            }
            is_registered = true;
        }

        public void UnRegisterDevice()
        {
            if (!is_registered) { return; }
            switch (type)
            {
                case EMidiInterfaceType.Input:
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so this detaches the handler added in RegisterDevice.
                    in_device.ChannelMessageReceived -= new EventHandler<ChannelMessageEventArgs>(in_device_ChannelMessageReceived);
                    // Recording is stopped before Close, and the reference is then dropped so a
                    // later RegisterDevice builds a fresh device.
                    in_device.StopRecording();
                    in_device.Close();
                    in_device = null;
                    break;
                case EMidiInterfaceType.Output:
                    out_device.Close();
                    out_device = null;
                    break;
                default:
                    throw new ArgumentException("Type d'interface non valide");
            }
            is_registered = false;
        }

        #region "Envoie de la commande"
        public void Send(MidiData Data)
        {
            // Sending on an Input interface is silently ignored.
            if (type != EMidiInterfaceType.Output) { return; }
            // Opens the device lazily, so a caller may Send without registering first.
            if (!is_registered) { RegisterDevice(); }
            out_device.Send(new ChannelMessage(Data.getMessage()));
        }
        #endregion

        #region "Reception de la commande"
        void in_device_ChannelMessageReceived(object sender, ChannelMessageEventArgs e)
        {
            // The null check covers the case where nothing has subscribed, since an event with no
            // handlers is null.
            if (ChannelMessageReceived != null) { ChannelMessageReceived(this, e); }
        }

        public event EventHandler<ChannelMessageEventArgs> ChannelMessageReceived;
        #endregion
    }
}
