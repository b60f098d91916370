/*
 * Brightness levels for a Launchpad LED, numbered 0 (Off) to 3 (Full).
 */
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.LaunchPad
{
    public enum ELaunchPadColorForce
    {
        Off,
        Low,
        Medium,
        Full
    }
}
