/*
 * Direction of a MIDI interface: Input or Output.
 */
using Sanford.Multimedia.Midi;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.Midi
{
    public enum EMidiInterfaceType
    {
        Input,
        Output
    }
}
