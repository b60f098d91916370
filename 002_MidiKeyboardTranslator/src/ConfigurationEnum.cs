/*
 * Enumerations shared by the configuration loader and the MIDI handling: button special functions,
 * button states and press modes, plus device, IO, input and interface kinds and the MIDI message
 * type.
 */
namespace MidiKeyboardTranslator
{
    public enum ESpecialFunction
    {
        NoFunction,

        PageUp,
        PageDown,
        Page0,
        Page1,
        Page2,
        Page3,
        Page4,
        Page5,
        Page6,
        Page7,
        Page8,
        Page9,

        Reset,
        Refresh
    }

    public enum EButtonState
    {
        Release,
        Pressed
    }

    public enum EButtonPressMode
    {
        Push,
        Switch
    }
}

namespace MidiKeyboardTranslator.Configuration
{
    public enum EDeviceType
    {
        Unknow,
        LaunchPad
    }

    public enum EIOType
    {
        Unknow,
        MidiButton
    }

    public enum EInputType
    {
        Unknow,
        Button,
        Fader
    }

    public enum EInterfaceType
    {
        Unknow,
        Midi,
        Keyboard
    }

    /// <summary>
    /// Values run from 0 to 15, so any four-bit nibble casts to a named member; 8 to 15 follow the
    /// MIDI status high nibble, e.g. Note On is 9 (status 0x9n). Each long name is an alias sharing
    /// the value of its short one.
    /// </summary>
    public enum EMidiType : byte
    {
        Type_0, Type_1, Type_2, Type_3, Type_4, Type_5, Type_6, Type_7,
        NOff, Note_Off = NOff,
        NOn, Note_On = NOn,
        PKP, Polyphonic_Key_Pressure = PKP,
        CC, Control_Change = CC,
        PC, Program_Change = PC,
        CP, Channel_Pressure = CP,
        PB, Pitch_Bend = PB,
        SM, System_Message = SM
    }
}
