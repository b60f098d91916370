/*
 * Builds, once at type initialisation, a fixed list of every LaunchPad control position with the
 * MIDI message it sends, and lets callers look up an entry by message or by numeric id. Both
 * lookups scan the list in order and return the first hit, or null when nothing matches.
 */
using System.Collections.Generic;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.LaunchPad
{
    /// <summary>
    /// Table des correspondances entre le message MIDI d'un LaunchPad et sa numérotation
    /// </summary>
    static class LaunchPadConvertionTable
    {
        private static List<LaunchPadConvertionElement> elements;

        static LaunchPadConvertionTable()
        {
            elements = new List<LaunchPadConvertionElement>();

            // Top row: eight Control Change controllers numbered 104 to 111 on channel 0.
            for (int x = 0; x < 8; x++)
                elements.Add(
                    new LaunchPadConvertionElement
                    {
                        x = x,
                        y = 0,
                        data = new MidiData(0, EMidiType.Control_Change, (byte)(104 + x), null)
                    }
                );

            // Rows 1 to 8, nine columns each: Note On with note 16*(y-1)+x, so y=2, x=3 gives note
            // 19.
            for (int y = 1; y < 9; y++)
                for (int x = 0; x < 9; x++)
                    elements.Add(
                        new LaunchPadConvertionElement
                        {
                            x = x,
                            y = y,
                            data = new MidiData(0, EMidiType.Note_On, (byte)(16 * (y - 1) + x), null)
                        }
                    );
        }

        public static LaunchPadConvertionElement get_element_by_data(MidiData data)
        {
            foreach (LaunchPadConvertionElement element in elements)
                if (element.data.Match(data)) return element;
            return null;
        }

        public static LaunchPadConvertionElement get_element_by_id(int id)
        {
            foreach (LaunchPadConvertionElement element in elements)
                if (element.id == id) return element;
            return null;
        }
    }
}
