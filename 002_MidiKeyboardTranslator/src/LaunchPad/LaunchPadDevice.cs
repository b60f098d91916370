/*
 * Specialises the generic MIDI device for the LaunchPad: Reset sends Control Change 0 with value
 * 0, then value 40, to the source output before the base reset.
 */
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.Midi;
using Sanford.Multimedia.Midi;

namespace MidiKeyboardTranslator.LaunchPad
{
    public class LaunchPadDevice : GenericMidiDevice<LaunchPadPage>
    {
        public override void Reset()
        {
            MidiSourceOut.Send(new MidiData(0, EMidiType.Control_Change, 00, 0));
            MidiSourceOut.Send(new MidiData(0, EMidiType.Control_Change, 00, 40));
            base.Reset();
        }
    }
}
