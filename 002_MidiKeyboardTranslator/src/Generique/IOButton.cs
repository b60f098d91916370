using System;
using Sanford.Multimedia.Midi;
using Lantelix.DataManager.XML;
using System.Xml;
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.LaunchPad;

namespace MidiKeyboardTranslator.Generique
{
    /// <summary>
    /// Représente un une touche virtuelle dans la translation d'un périphérique
    /// </summary>
    public class IOButton
    {
        /// <summary>
        /// Mode d'appuie actuel (Push/Switch)
        /// </summary>
        protected EButtonPressMode mode;

        /// <summary>
        /// Vrai si le bouton est préssé, faux sinon
        /// </summary>
        protected bool pressed;

        /// <summary>
        /// Pattern du bouton source
        /// </summary>
        protected IOManager source;

        /// <summary>
        /// MidiEvent du bouton traduit
        /// </summary>
        protected IOManager destination;

        /// <summary>
        /// La fonction spéciale que remplie le bouton
        /// </summary>
        protected ESpecialFunction button_function;

        /// <summary>
        /// La page ou est situé cette touche
        /// </summary>
        protected Page parent;

        /// <summary>
        /// Push follows the held state of the pad. Switch toggles on each press and ignores
        /// releases.
        /// </summary>
        public EButtonPressMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Renvoi vrai si le bouton est pressé
        /// </summary>
        public bool Pressed
        {
            get
            {
                return pressed;
            }
            set
            {
                // The refresh only runs on a real change, so setting the same value twice sends
                // nothing.
                if (pressed != value)
                {
                    pressed = value;
                    UpdateButton();
                }
            }
        }

        /// <summary>
        /// Unlike Pressed, this setter writes the field directly and does not call UpdateButton.
        /// </summary>
        public EButtonState State { get { return pressed ? EButtonState.Pressed : EButtonState.Release; } set { pressed = value == EButtonState.Pressed; } }
        
        /// <summary>
        /// Patterne du bouton source
        /// </summary>
        public IOManager Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary>
        /// MidiEvent du bouton traduit
        /// </summary>
        public IOManager Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        /// <summary>
        /// La fonction spéciale que remplie la touche
        /// </summary>
        public ESpecialFunction ButtonFunction
        {
            get { return button_function; }
            set { button_function = value; }
        }

        public IOButton(Page parent)
        {
            this.parent = parent;
        }
        
        /// <summary>
        /// Attribute errors are reported per attribute through Config.XmlError, and parsing then
        /// continues with the next attribute.
        /// </summary>
        public virtual void LoadConfig(XmlLoader xml)
        {
            if (xml.Root.Attributes != null)
                foreach (XmlAttribute attrib in xml.Root.Attributes)
                {
                    try
                    {
                        switch (attrib.Name.ToLower())
                        {
                            case "mode":
                                // Enum.Parse throws on unknown names, which the catch below
                                // reports. IsDefined also rejects numeric strings that are outside
                                // the enum.
                                object parsed_mode = Enum.Parse(typeof(EButtonPressMode), attrib.Value, true);
                                if (Enum.IsDefined(typeof(EButtonPressMode), parsed_mode))
                                    mode = (EButtonPressMode)parsed_mode;
                                else
                                    Config.XmlError(xml, attrib, "La valeur de l'attribut est invalide");
                                break;

                            case "function":
                                object parsed_function = Enum.Parse(typeof(ESpecialFunction), attrib.Value, true);
                                if (Enum.IsDefined(typeof(ESpecialFunction), parsed_function))
                                    button_function = (ESpecialFunction)parsed_function;
                                else
                                    Config.XmlError(xml, attrib, "La valeur de l'attribut est invalide");
                                break;

                            case "value":
                                switch (attrib.Value.ToLower())
                                {
                                    case "on":
                                        pressed = true;
                                        break;
                                    case "off":
                                        pressed = false;
                                        break;
                                    default:
                                        Config.XmlError(xml, attrib, "La valeur de l'attribut est invalide");
                                        break;
                                }
                                break;

                            default:
                                Config.XmlError(xml, attrib, "Cet attribut n'existe pas");
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Config.XmlError(xml, attrib, e.Message);
                    }
                }
            // Child nodes with any other name are silently skipped.
            if (xml.Root.HasChildNodes)
                foreach (XmlNode node in xml.Root.ChildNodes)
                    switch (node.Name.ToLower())
                    {
                        case "source":
                            source = new IOManager();
                            source.LoadConfig(new XmlLoader(xml, node));
                            break;

                        // The "source" element has to come before "target" in the XML, because a
                        // single source entry is passed as the reference for loading the target.
                        case "target":
                            destination = new IOManager();
                            if (source != null && source.IoList.Count == 1)
                                destination.LoadConfig(source.IoList[0], new XmlLoader(xml, node));
                            else
                                destination.LoadConfig(new XmlLoader(xml, node));
                            break;
                    }
        }

        public virtual void SaveConfig(XmlNode xml_button, XmlDocument xdoc)
        {
            XmlAttribute xml_press_mode = xdoc.CreateAttribute("mode");
            xml_press_mode.Value = this.Mode.ToString();
            xml_button.Attributes.Append(xml_press_mode);

            if (ButtonFunction != ESpecialFunction.NoFunction)
            {
                XmlAttribute xml_button_function = xdoc.CreateAttribute("function");
                xml_button_function.Value = this.ButtonFunction.ToString();
                xml_button.Attributes.Append(xml_button_function);
            }

            // "value" is written only when the button is pressed, so a missing attribute reads
            // back as off.
            if (Pressed)
            {
                XmlAttribute xml_button_value = xdoc.CreateAttribute("value");
                xml_button_value.Value = Pressed ? "on" : "off";
                xml_button.Attributes.Append(xml_button_value);
            }

            if (source != null && source.IoList.Count > 0)
            {
                XmlNode xml_button_source = xdoc.CreateElement("source");
                source.SaveConfig(xml_button_source, xdoc);
                xml_button.AppendChild(xml_button_source);
            }

            if (destination != null && destination.IoList.Count > 0)
            {
                XmlNode xml_button_destination = xdoc.CreateElement("target");
                // The same reference rule as in LoadConfig, so a saved target loads back against
                // the same source entry.
                if (source != null && source.IoList.Count == 1)
                    destination.SaveConfig(source.IoList[0], xml_button_destination, xdoc);
                else
                    destination.SaveConfig(xml_button_destination, xdoc);

                xml_button.AppendChild(xml_button_destination);
            }
        }

        /// <summary>
        /// Modifie l'état du bouton
        /// </summary>
        /// <param name="data">Données midi</param>
        /// <param name="from_source">True = initiateur du changement de press</param>
        /// <returns>Vrai si état modifié</returns>
        public virtual bool ChangeButtonState(MidiData data, bool from_source)
        {
            // A velocity or value of 64 or more counts as pressed. Null data counts as released.
            bool pressed = data.Data >= 64 && data.Data != null; // communément accepté comme vrai

            if (button_function == ESpecialFunction.NoFunction) // Si pas une fonction spéciale
            {
                /* Détermine si le boutons est sensé avoir changé d'état */
                bool button_need_update;
                // Messages coming back from the translated side are always treated as Push, so the
                // button follows them directly instead of toggling.
                EButtonPressMode mode = from_source ? Mode : EButtonPressMode.Push;
                switch (mode)
                {
                    case EButtonPressMode.Push: // Sur LaunchPad, quand on appui sur un bouton, on envoi valeur max, quand on relache, on envoi valeur min
                        button_need_update = pressed != Pressed;    // Si valeur modifiée, update
                        Pressed = pressed;  // Met à jour la valeur
                        break;

                    case EButtonPressMode.Switch:   // On ne pris pas en compte les fonciton relachées
                        if (!pressed)
                        {
                            button_need_update = false;
                            break;
                        }
                        Pressed = !Pressed; // Inverse le sens de l'état du bouton
                        button_need_update = true;  // MAJ
                        break;

                    // Only reached for a press mode other than Push or Switch.
                    default: // Si le bouton n'est pas sur une page sélectionné / non sélectionnable, on n'update rien
                        button_need_update = false;
                        break;
                }
                // The state may change on a page that is not shown, but nothing is sent or
                // propagated from there.
                if (!button_need_update) return false;  // Il n'y à pas besoin d'appliquer de mise à jour

                /* Met à jour la page et les boutons synchronisés */
                if(!parent.IsSelected && !parent.IsGlobal)
                    return true;    // Renvoi true pour dire qu'il y à eu modif

                // Only source-initiated changes are sent out again. This keeps messages coming
                // back from the virtual port from being echoed to it.
                if (from_source)
                    SendTranslated(data);   // Envoi les valeurs au périphérique contrôlé

                ((LaunchPadPage)parent).PropagateButtonState(this);  // Synchronise les boutons installés
            }
            else // Si B-State
            {
                // Special-function buttons act on press only. Their pressed flag is set without
                // UpdateButton and is never cleared here.
                if (pressed)
                {
                    parent.SpecialFunction(button_function);
                    if (from_source)
                    {
                        this.pressed = true;
                        SendTranslated(data);   // Envoi les valeurs au périphérique contrôlé
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The base version only reports whether the button's page is currently visible, which is
        /// when it is selected or global.
        /// </summary>
        public virtual bool UpdateButton() { return parent.IsGlobal || parent.IsSelected; }

        /// <summary>
        /// Force le bouton a renvoyer les notes midi corresponnant à son état de press
        /// </summary>
        public virtual void Refresh()
        {
            // This dereferences source without a null check, so plain buttons need a loaded source
            // before Refresh is called.
            if (button_function == ESpecialFunction.NoFunction)
                foreach (IODataDevice device in source.IoList)
                    if (device is MidiButtonData)
                        SendTranslated((device as MidiButtonData).ButtonPattern);
        }

        /// <summary>
        /// Renvoi la valeur d'un bouton au périphérique midi choisis
        /// </summary>
        public virtual void SendTranslated(MidiData data)
        {
            // Nothing is sent unless the owning page belongs to a LaunchPadDevice.
            LaunchPad.LaunchPadDevice device = parent.Parent as LaunchPad.LaunchPadDevice;
            if (device != null && Destination != null && Destination.IoList != null)
                foreach (IODataDevice iodevice in Destination.IoList)
                    if (iodevice is MidiButtonData)
                    {
                        MidiButtonData data_button = iodevice as MidiButtonData;
                        // This uses the stored pressed state rather than the incoming value: 127
                        // when on, 0 when off.
                        device.MidiTranslatedOut.Send(data_button.ButtonPattern.Translate(data, pressed ? (byte)127 : (byte)0));
                    }
        }
    } 
}
