using System;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.Generique
{
    public partial class MidiData
    {
        private EMidiType? type = null;
        public EMidiType? Type
        {
            get { return type; }
            set { type = value; }
        }
        private byte? channel = null;
        public byte? Channel
        {
            get { return channel; }
            set { channel = value; }
        }
        private byte? key = null;
        public byte? Key
        {
            get { return key; }
            set { key = value; }
        }
        private byte? data = null;
        public byte? Data
        {
            get { return data; }
            set { data = value; }
        }

        public MidiData(int message)
        {
            setMessage(message);
        }

        public MidiData(byte? channel, EMidiType? type, byte? key, byte? data)
        {
            setMessage(channel, type, key, data);
        }

        public void setMessage(byte? channel, EMidiType? type, byte? key, byte? data)
        {
            this.channel = channel;
            this.type = type;
            this.key = key;
            this.data = data;
        }

        /// <summary>
        /// Inverse de getMessage: lit un message MIDI compacté (canal et type dans l'octet de poids faible)
        /// </summary>
        public void setMessage(int message)
        {
            setMessage((byte)(message & 0x0F), (EMidiType)((message >> 4) & 0x0F), (byte)((message >> 8) & 0xFF), (byte)((message >> 16) & 0xFF));
        }

        /// <summary>
        /// Compare les paramètres entre eux s'il sont tous differents de NULL.
        /// </summary>
        public bool Match(MidiData Data)
        {
            if (type != null && Data.type != null && type != Data.type)
                return false;
            if (channel != null && Data.channel != null && channel != Data.channel)
                return false;
            if (key != null && Data.key != null && key != Data.key)
                return false;
            if (data != null && Data.data != null && data != Data.data)
                return false;
            return true;
        }

        /// <summary>
        /// Retourne l'integer correspondant a un message structuré comme suit:
        /// |  -int-  | 0 | 0 |  -int-  |  -int-  |  -int-  |
        /// | Control |  Note On/Off  |  KeySet |   Key   |   Data  |
        /// </summary>
        /// <returns>L'int correspondant</returns>
        public int getMessage()
        {
            // All four fields must be non-null, or Value throws.
            return ((data.Value << 16) + (key.Value << 8) + channel.Value + ((byte)type.Value << 4));
        }

        /// <summary>
        /// Retourne une nouvelle data correspondant a la comparaison des deux pattern, les valeur nulls on était écrasé avec les valeurs de data
        /// </summary>
        public MidiData Translate(MidiData data)
        {
            return new MidiData(
                        (byte)(channel == null ? data.Channel : channel),
                        (EMidiType)(type == null ? data.Type : type), 
                        (byte)(key == null ? data.Key : key), 
                        (byte)(this.data == null ? data.data : this.data));
        }

        /// <summary>
        /// Retourne une nouvelle data correspondant a la comparaison des deux pattern, les valeur nulls on était écrasé avec les valeurs de data
        /// </summary>
        public MidiData Translate(MidiData data, byte val)
        {
            return new MidiData(
                        (byte)(channel == null ? data.Channel : channel),
                        (EMidiType)(type == null ? data.Type : type),
                        (byte)(key == null ? data.Key : key),
                        val);
        }

        public override string ToString()
        {
            // Channel, Key and Data must be set, or Value throws.
            return String.Format("Type: {0}, Channel: {1}, Key: {2},Data: {3}", Type.ToString(), Channel.Value, Key.Value, Data.Value);
        }
    }
}
