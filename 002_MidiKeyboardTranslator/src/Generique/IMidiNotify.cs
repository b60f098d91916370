/*
 * Receiver of the MIDI messages that DeviceManager.ReceivedMidi forwards to each device.
 */
using MidiKeyboardTranslator.Midi;

namespace MidiKeyboardTranslator.Generique
{
    internal interface IMidiNotify
    {
        void ReceivedMidi(MidiInterface Interface, MidiData Data);
    }
}
