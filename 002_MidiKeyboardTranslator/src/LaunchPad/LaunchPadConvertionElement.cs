/*
 * Pairs a LaunchPad grid position with its MIDI message; id counts row 0 from 0 and each later row
 * nine wide, so (0,1) is 8.
 */
using MidiKeyboardTranslator.Generique;

namespace MidiKeyboardTranslator.LaunchPad
{
    class LaunchPadConvertionElement
    {
        public int id
        {
            get
            {
                if (y == 0)
                    return x;
                else
                    return 9 * y - 1 + x;
            }
        }
        public int x { get; set; }
        public int y { get; set; }
        public MidiData data { get; set; }
    }
}
