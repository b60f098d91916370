using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Lantelix.DataManager.XML;
using MidiKeyboardTranslator.LaunchPad;
using MidiKeyboardTranslator.Configuration;
using MidiKeyboardTranslator.Generique;
using MidiKeyboardTranslator.Midi;

namespace MidiKeyboardTranslator
{
    /// <summary>
    /// Représente un périphérique, une entre conceptuelle MidiKeyboardTranslator <-> Périphérique à contrôllé
    /// </summary>
    public abstract class Device
    {
        public virtual void LoadConfig(XmlLoader xml) { }
        public virtual void SaveConfig(XmlNode xml_devices, XmlDocument xdoc) { }

        /// <summary>
        /// Capture une fonction spéciale en provenance d'un bouton de configuration
        /// </summary>
        /// <param name="button_function">Fonction à capturer</param>
        public abstract void SpecialFunction(ESpecialFunction button_function);
        public abstract int PageCount { get; }
        public abstract bool IsSelected(Page page);
        /// <summary>
        /// The setter does no bounds check. Callers keep it inside 0 to PageCount - 1.
        /// </summary>
        public abstract int SelectedPageIndex { get; set; }
        public abstract void Reset();
    }

    /// <summary>
    /// Répresente un périphérique, une interface du MidiKeyboardTranslator
    /// </summary>
    /// <typeparam name="PageType">Type de pages dans le périphérique</typeparam>
    public abstract class GenericDevice<PageType> : Device where PageType : Page, new()
    {
        private List<PageType> page_list = new List<PageType>();    // Liste des pages dans l'interface
        public List<PageType> PageList { get { return page_list; } set { page_list = value; } }


        private int selected_page_index;    // Index de la page actuellement sélectionnée
        public override int SelectedPageIndex { get { return selected_page_index; } set { selected_page_index = value; } }

        /// <summary>
        /// La page actuellement sélectionnée
        /// </summary>
        public PageType SelectedPage { get { return page_list[selected_page_index]; } }

        public override int PageCount { get { return page_list.Count; } }   // Renvoi le nombre de pages

        private PageType global_page = null;    // La page représentant l'état global
        /// <summary>
        /// La page représentant l'état global
        /// </summary>
        public PageType GlobalPage { get { return global_page; } set { global_page = value; } }

        public GenericDevice() { }

        public override void LoadConfig(XmlLoader xml)
        {
            base.LoadConfig(xml);
            page_list.Clear();  // Reset de la liste
            global_page = null;

            /* Récupère les pages de l'xml */
            XmlNodeList xml_pages = xml.GetNodes("page");
            foreach (XmlNode xml_page in xml_pages)
            {
                PageType page = new PageType();
                page.Parent = this;
                page.LoadConfig(new XmlLoader(xml, xml_page));
                // A global page is kept apart from page_list, so it never has an index and is
                // never the selected page.
                if (page.IsGlobal)
                    if(global_page == null)
                        global_page = page;
                    else
                        Configuration.Config.XmlError(xml, xml_page, "Il ne peut y avoir qu'une seule page global par interface");
                else
                    page_list.Add(page);
            }
        }

        public override void SaveConfig(XmlNode xml_device, XmlDocument xdoc)
        {
            // The global page is written first, then the numbered pages in list order.
            if (global_page != null)
                SaveConfigPage(xml_device, xdoc, global_page);
            foreach (PageType page in PageList)
                SaveConfigPage(xml_device, xdoc, page);
        }

        private void SaveConfigPage(XmlNode xml_device, XmlDocument xdoc, PageType page)
        {
            XmlNode xml_page = xdoc.CreateElement("page");
            if (page.IsGlobal)
            {
                XmlAttribute xml_page_type = xdoc.CreateAttribute("type");
                xml_page_type.Value = "global";
                xml_page.Attributes.Append(xml_page_type);
            }
            else
            {
                XmlAttribute xml_page_num = xdoc.CreateAttribute("num");
                xml_page_num.Value = page.Numero.ToString();
                xml_page.Attributes.Append(xml_page_num);
            }
            page.SaveConfig(xml_page, xdoc);
            xml_device.AppendChild(xml_page);
        }

        /// <summary>
        /// Déclenche une fonction spéciale
        /// </summary>
        /// <param name="button_function">Fonction spéciale à déclencher</param>
        public override void SpecialFunction(ESpecialFunction button_function)
        {
            switch (button_function)
            {
                // ---------------------------------------------
                // Fonction spéciale changeant d'une page à l'autre

                case ESpecialFunction.PageUp:
                    if (selected_page_index < (page_list.Count - 1))    // Si la page n'est pas la dernière
                    {
                        // The index is changed before the previews are refreshed, so the refresh
                        // uses the new page.
                        SelectedPageIndex++;    // Passe à la page supérieur
                        // MAJ des pages
                        if (GlobalPage != null)
                        {
                            GlobalPage.UpdatePagePreview();
                            GlobalPage.RefreshPreview();
                        }
                        SelectedPage.RefreshPreview();
                    }
                    break;

                case ESpecialFunction.PageDown:
                    if (selected_page_index > 0)            // Si la page n'est pas la première
                    {
                        SelectedPageIndex--;                     // Passe à la page inférieure
                        // MAJ des pages
                        SelectedPage.UpdatePagePreview();
                        SelectedPage.RefreshPreview();
                        if (GlobalPage != null)
                        {
                            GlobalPage.UpdatePagePreview();
                            GlobalPage.RefreshPreview();
                        }
                    }
                    break;

                case ESpecialFunction.Page0:
                case ESpecialFunction.Page1:
                case ESpecialFunction.Page2:
                case ESpecialFunction.Page3:
                case ESpecialFunction.Page4:
                case ESpecialFunction.Page5:
                case ESpecialFunction.Page6:
                case ESpecialFunction.Page7:
                case ESpecialFunction.Page8:
                case ESpecialFunction.Page9:
                    // Page0 to Page9 follow each other in the enum, so Page0 gives index 0.
                    int page_num = button_function - ESpecialFunction.Page0;
                    // Selecting the page already shown does nothing, and out-of-range numbers are
                    // ignored.
                    if (page_num != selected_page_index &&  page_num >= 0 && page_num < page_list.Count)    // Si la page change, et que la page demandée existe
                    {
                        SelectedPageIndex = page_num;
                        if (GlobalPage != null)
                        {
                            GlobalPage.UpdatePagePreview();
                            GlobalPage.RefreshPreview();
                        }
                        SelectedPage.RefreshPreview();
                    }
                    break;
            }
        }

        /// <summary>
        /// The global page never equals SelectedPage, so this is false for it.
        /// </summary>
        public override bool IsSelected(Page page) { return page == SelectedPage; }

        public override void Reset()
        {
            // This always goes back to the first page and redraws, even when it was already
            // selected.
            SelectedPageIndex = 0;

            if (GlobalPage != null)
            {
                GlobalPage.UpdatePagePreview();
                GlobalPage.RefreshPreview();
            }
            SelectedPage.RefreshPreview();
        }
    }
}

namespace MidiKeyboardTranslator.Generique
{
    /// <summary>
    /// Périphérique généric gérant les périphérique midi
    /// </summary>
    public class GenericMidiDevice<PageType> : GenericDevice<PageType>, IMidiNotify where PageType : Page, new()
    {
        private Midi.MidiInterface midi_source_in; // Midi Source Source (entrée)
        /// <summary>
        /// Entrée auquel sera connéctée le périphérique physique contrôllé
        /// </summary>
        public Midi.MidiInterface MidiSourceIn { get { return midi_source_in; } set { midi_source_in = value; } }

        private Midi.MidiInterface midi_translated_in;  // Midi Source Traduite (entrée)
        /// <summary>
        /// Entrée auquel le périphérique virtuel sera connéctée pour les traductions MIDI
        /// </summary>
        public Midi.MidiInterface MidiTranslatedIn { get { return midi_translated_in; } set { midi_translated_in = value; } }

        private Midi.MidiInterface midi_source_out; // Midi Source Source (sortie)
        /// <summary>
        /// Sortie auquel sera connéctée le périphérique physique contrôllé
        /// </summary>
        public Midi.MidiInterface MidiSourceOut { get { return midi_source_out; } set { midi_source_out = value; } }

        private Midi.MidiInterface midi_translated_out; // Midi Source Traduite (sortie)
        /// <summary>
        /// Sortie auquel le périphérique virtuel sera connéctée pour les traductions MIDI
        /// </summary>
        public Midi.MidiInterface MidiTranslatedOut { get { return midi_translated_out; } set { midi_translated_out = value; } }

        public GenericMidiDevice() { }

        public override void LoadConfig(XmlLoader xml)
        {
            base.LoadConfig(xml);
            /* Chargement des interfaces */
            XmlNode xml_interfaces = xml.GetNode("interfaces");
            if (xml_interfaces != null)
            {
                foreach (XmlNode xml_interface in xml_interfaces.ChildNodes)
                {
                    // An interface with no matching attribute leaves null here, and the null is
                    // then assigned below.
                    Midi.MidiInterface intf_src = null, intf_dest = null;    // Interfaces contenu à l'intérieur de l'élement xml en cours
                    if (xml_interface.Attributes != null) // Récupère les interfaces
                        foreach (XmlAttribute attrib in xml_interface.Attributes)
                            switch (attrib.Name.ToLower())
                            {
                                case "in":
                                    intf_src = MidiManager.getByName(EMidiInterfaceType.Input, attrib.Value);
                                    // XmlError is followed by RegisterDevice on the result, so a
                                    // missing input port reaches that call with null.
                                    if (intf_src == null) Configuration.Config.XmlError(xml,attrib,"L'interface MIDI n'existe pas");
                                    intf_src.RegisterDevice();
                                    break;
                                case "out":
                                    intf_dest = MidiManager.getByName(EMidiInterfaceType.Output, attrib.Value);
                                    if (intf_dest == null) Configuration.Config.XmlError(xml, attrib, "L'interface MIDI n'existe pas");
                                    break;
                            }

                    switch (xml_interface.Name.ToLower()) // Assigne les interfaces récupéré selon la description XML
                    {
                        // Interface vers périphérique contrôllé (in->out)
                        case "source":
                            midi_source_in = intf_src;
                            midi_source_out = intf_dest;
                            break;
                        // Interface vers périphérique virtuel (in->out)
                        case "translated":
                            midi_translated_in = intf_src;
                            midi_translated_out = intf_dest;
                            break;
                    }
                }
            }
        }

        public override void SaveConfig(XmlNode xml_devices, XmlDocument xdoc)
        {
            XmlNode xml_interfaces = xdoc.CreateNode(XmlNodeType.Element, "interfaces", null);
            XmlNode xml_interface_source_in = xdoc.CreateElement("source");
            XmlNode xml_interface_translated_in = xdoc.CreateElement("translated");
            XmlAttribute xml_source_in = xdoc.CreateAttribute("in"), xml_source_out = xdoc.CreateAttribute("out");
            XmlAttribute xml_translated_in = xdoc.CreateAttribute("in"), xml_translated_out = xdoc.CreateAttribute("out");
            // All four interfaces must be set, or this throws NullReferenceException.
            xml_source_in.Value = midi_source_in.Name;
            xml_source_out.Value = midi_source_out.Name;
            xml_translated_in.Value = midi_translated_in.Name;
            xml_translated_out.Value = midi_translated_out.Name;
            xml_interface_source_in.Attributes.Append(xml_source_in);
            xml_interface_source_in.Attributes.Append(xml_source_out);
            xml_interface_translated_in.Attributes.Append(xml_translated_in);
            xml_interface_translated_in.Attributes.Append(xml_translated_out);
            xml_interfaces.AppendChild(xml_interface_source_in);
            xml_interfaces.AppendChild(xml_interface_translated_in);
            xml_devices.AppendChild(xml_interfaces);
            // The interfaces are written before the pages so the saved layout matches what
            // LoadConfig reads.
            base.SaveConfig(xml_devices, xdoc);
        }

        /// <summary>
        /// Callback de réception de message venant d'un périphérique midi
        /// </summary>
        /// <param name="Interface">Périphérique émetteur</param>
        /// <param name="Data">Données MIDI</param>
        public void ReceivedMidi(Midi.MidiInterface Interface, MidiData Data)
        {
            // Messages from unrelated ports are dropped before they reach any page.
            if (Interface == midi_source_in)
                TranslateFromSource(Data);
            else if (Interface == midi_translated_in)
                TranslateFromTranslated(Data);
            else return;

            if(GlobalPage is LaunchPadPage)
                (GlobalPage as LaunchPadPage).ReceivedMidi(Interface, Data, Interface == midi_source_in);

            foreach (PageType page in PageList)
                if (page is LaunchPadPage)
                    (page as LaunchPadPage).ReceivedMidi(Interface, Data, Interface == midi_source_in);
        }

        /// <summary>
        /// Traduit les données en provenance de l'interface "Source In", et les envois à "Translated Out"
        /// </summary>
        /// <param name="Data">Données MIDI à convertir</param>
        public virtual void TranslateFromSource(MidiData Data)
        {
            Console.WriteLine("TranslateFromSource : " + Data.ToString());
        }

        /// <summary>
        /// Traduit les données en provenance de l'interface "Translated In", et les envois à "Source Out"
        /// </summary>
        /// <param name="Data">Données MIDI à convertir</param>
        public virtual void TranslateFromTranslated(MidiData Data)
        {
            Console.WriteLine("TranslateFromTranslated" + Data.ToString());
        }
    }
}
