using Sanford.Multimedia.Midi;
using Lantelix.DataManager.XML;
using System.Xml;
using MidiKeyboardTranslator.LaunchPad;

namespace MidiKeyboardTranslator.Generique
{
    /// <summary>
    /// Représente une source ou destination pour les données Midi d'un bouton translaté
    /// </summary>
    public abstract class IODataDevice
    {
        /// <summary>
        /// Permet de charger en mémoire le pattern midi du bouton
        /// </summary>
        /// <param name="document">Pattern midi à charger</param>
        public abstract void LoadConfig(MidiButtonData reference, XmlLoader xml);

        /// <summary>
        /// Sauvergarde l'état d'une source ou destination pour les données midi
        /// </summary>
        /// <param name="document">Document de destination</param>
        public abstract void SaveConfig(MidiButtonData reference, XmlNode xml_io, XmlDocument xdoc);

        /// <summary>
        /// Permet de comparer si le pattern reçu est le même que le bouton en cours
        /// </summary>
        /// <param name="Data">Données midi à tester</param>
        /// <returns>Vrai si les données en entrées matche l'état actuel du bouton, faux dans le cas contraire</returns>
        public abstract bool Match(MidiData Data);

        /// <summary>
        /// Envoi la valeur midi au périphérique midi gérant ce IODataDevice
        /// </summary>
        /// <param name="value">Valeur comprise entre 0 et 127 inclus</param>
        public abstract void Send(int value);

         /// <summary>
        /// Permet de charger en mémoire le pattern midi du bouton
        /// </summary>
        /// <param name="document">Pattern midi à charger</param>
        public virtual void LoadConfig(XmlLoader xml) { LoadConfig(null, xml); }

        /// <summary>
        /// Sauvergarde l'état d'une source ou destination pour les données midi
        /// </summary>
        /// <param name="document">Document de destination</param>
        public virtual void SaveConfig(XmlNode xml_io, XmlDocument xdoc) { SaveConfig(null, xml_io, xdoc); }
    }
}
