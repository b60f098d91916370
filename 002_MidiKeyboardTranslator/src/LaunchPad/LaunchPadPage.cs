/*
 * A Launchpad page holding LaunchPadButton items. It loads and saves one "button" element per
 * button after the generic page settings, and forwards MIDI messages to its buttons.
 * PropagateButtonState copies a plain button's state onto buttons of the device's other pages that
 * map the same source and destination patterns.
 */
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Midi;
using Lantelix.DataManager.XML;
using System.Xml;

namespace MidiKeyboardTranslator.LaunchPad
{
    public class LaunchPadPage : GenericPage<LaunchPadButton>
    {
        /// <summary>
        /// Builds a page with no parent device; PropagateButtonState needs a LaunchPadDevice parent
        /// to reach the other pages.
        /// </summary>
        public LaunchPadPage() : base(null) { }

        public LaunchPadPage(Device parent)
            : base(parent)
        {
        }

        public override void LoadConfig(XmlLoader xml)
        {
            base.LoadConfig(xml);
            XmlNodeList button_nodes = xml.GetNodes("button");
            foreach (XmlNode button_node in button_nodes)
            {
                LaunchPadButton button = new LaunchPadButton(this);
                // Each button gets this page as parent, which its UpdateButton uses to reach the
                // device.
                button.LoadConfig(new XmlLoader(xml, button_node));
                ButtonList.Add(button);
            }
        }

        public override void SaveConfig(XmlNode xml_page, XmlDocument xdoc)
        {
            base.SaveConfig(xml_page, xdoc);
            foreach (LaunchPadButton button in ButtonList)
            {
                XmlNode xml_button = xdoc.CreateElement("button");
                button.SaveConfig(xml_button, xdoc);
                xml_page.AppendChild(xml_button);
            }
        }

        public virtual void ReceivedMidi(MidiInterface Interface, MidiData Data, bool FromSource)
        {
            // Source messages reach only the selected page or a global one; destination messages
            // reach every page.
            if (FromSource && !IsSelected && !IsGlobal)
                return;

            foreach (LaunchPadButton button in ButtonList)
                button.ReceivedMidi(Interface, Data, FromSource);
        }

        public override void Reset()
        {
            base.Reset();
        }

        internal void PropagateButtonState(IOButton ibutton)
        {
            // Only buttons with NoFunction and exactly one source and one destination entry are
            // mirrored; all others return here.
            if (!(ibutton.ButtonFunction == ESpecialFunction.NoFunction && ibutton.Source.IoList.Count == 1 && ibutton.Destination != null && ibutton.Destination.IoList.Count == 1))
                return;

            MidiButtonData source = (MidiButtonData)ibutton.Source.IoList[0];
            MidiButtonData destination = (MidiButtonData)ibutton.Destination.IoList[0];
            // === Attention, type MidiButtonData uniquement ===

            if (source == null)
                return;

            // Walks the parent device's pages, skipping this one, and copies the state to every
            // plain button whose source and destination match these two patterns.
            foreach (LaunchPadPage page in ((LaunchPadDevice)Parent).PageList)
            {
                if (page == this)
                    continue;

                foreach (IOButton sbutton in page.ButtonList)
                {
                    if (sbutton.ButtonFunction == ESpecialFunction.NoFunction &&
                        sbutton.Source.Match(source.ButtonPattern) &&
                        sbutton.Destination != null &&
                        sbutton.Destination.Match(destination.ButtonPattern))
                    {
                        sbutton.State = ibutton.State;
                    }
                }
            }
        }
    }
}
