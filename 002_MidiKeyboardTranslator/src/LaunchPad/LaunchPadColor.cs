/*
 * Holds a LaunchPad button colour as two separate strengths, red and green, and converts it to and
 * from configuration text. LoadConfig accepts English and French colour names, with several
 * synonyms for some pairs, or a literal "Red;Green" pair of strength names. getName produces the
 * text form and uses a name wherever one exists. The setters make the object mutable, so a colour
 * read from a button's configuration can be changed afterwards.
 */
using System;

namespace MidiKeyboardTranslator.LaunchPad
{
    /// <summary>
    /// Représente un couleur pour un bouton du LaunchPad
    /// </summary>
    public class LaunchPadColor
    {
        private ELaunchPadColorForce red;
        /// <summary>
        /// Force de la couleur rouge pour le bouton du Launchpad
        /// </summary>
        public ELaunchPadColorForce Red { get { return red; } set { red = value; } }

        private ELaunchPadColorForce green;
        /// <summary>
        /// Force de la couleur verte pour le bouton du Launchpad
        /// </summary>
        public ELaunchPadColorForce Green { get { return green; } set { green = value; } }

        /// <summary>
        /// Leaves both strengths at the enum's default value until the setters or LoadConfig assign
        /// them.
        /// </summary>
        public LaunchPadColor() { }

        /// <summary>
        /// Uses one strength for both channels; for example Full gives the pair that getName names
        /// amber, and Low the one it names low.
        /// </summary>
        public LaunchPadColor(ELaunchPadColorForce color) : this(color, color) { }

        public LaunchPadColor(ELaunchPadColorForce red, ELaunchPadColorForce green)
        {
            this.red = red;
            this.green = green;
        }

        /// <summary>
        /// Renvoi un string correspondant du nom de la couleur
        /// </summary>
        /// <returns></returns>
        public string getName()
        {
            // Each known red/green pair maps to a name that LoadConfig accepts. Any other pair
            // falls through to "Red;Green", which LoadConfig also reads back.
            if (red == ELaunchPadColorForce.Off && green == ELaunchPadColorForce.Off)
                return "off";
            // Pairs with green Off are named by their red strength: Full is plain red, and the
            // others carry a _medium or _low suffix.
            if (red == ELaunchPadColorForce.Full && green == ELaunchPadColorForce.Off)
                return "red";
            if (red == ELaunchPadColorForce.Medium && green == ELaunchPadColorForce.Off)
                return "red_medium";
            if (red == ELaunchPadColorForce.Low && green == ELaunchPadColorForce.Off)
                return "red_low";

            if (red == ELaunchPadColorForce.Off && green == ELaunchPadColorForce.Full)
                return "green";
            if (red == ELaunchPadColorForce.Off && green == ELaunchPadColorForce.Medium)
                return "green_medium";
            if (red == ELaunchPadColorForce.Off && green == ELaunchPadColorForce.Low)
                return "green_low";

            // Equal strengths on both channels: Full is called amber, and the two weaker strengths
            // are named after the strength alone.
            if (red == ELaunchPadColorForce.Full && green == ELaunchPadColorForce.Full)
                return "amber";
            if (red == ELaunchPadColorForce.Medium && green == ELaunchPadColorForce.Medium)
                return "medium";
            if (red == ELaunchPadColorForce.Low && green == ELaunchPadColorForce.Low)
                return "low";

            // Two mixed pairs have names: Low red with Full green is yellow, and Full red with
            // Medium green is orange.
            if (red == ELaunchPadColorForce.Low && green == ELaunchPadColorForce.Full)
                return "yellow";
            if (red == ELaunchPadColorForce.Full && green == ELaunchPadColorForce.Medium)
                return "orange";

            return red.ToString() + ";" + green.ToString();
        }

        /// <summary>
        /// Returns true when val was recognised and false otherwise; matching ignores case, so
        /// "Red", "RED" and "rouge" all set Full red with Off green.
        /// </summary>
        public bool LoadConfig(string val)
        {
            switch (val.ToLower())
            {
                case "rouge":
                case "red":
                case "red_full":
                    red = ELaunchPadColorForce.Full;
                    green = ELaunchPadColorForce.Off;
                    break;
                case "red_medium":
                    red = ELaunchPadColorForce.Medium;
                    green = ELaunchPadColorForce.Off;
                    break;
                case "red_low":
                    red = ELaunchPadColorForce.Low;
                    green = ELaunchPadColorForce.Off;
                    break;

                case "vert":
                case "green":
                case "green_full":
                    red = ELaunchPadColorForce.Off;
                    green = ELaunchPadColorForce.Full;
                    break;
                case "green_medium":
                    red = ELaunchPadColorForce.Off;
                    green = ELaunchPadColorForce.Medium;
                    break;
                case "green_low":
                    red = ELaunchPadColorForce.Off;
                    green = ELaunchPadColorForce.Low;
                    break;

                case "jaune":
                case "yellow":
                    red = ELaunchPadColorForce.Low;
                    green = ELaunchPadColorForce.Full;
                    break;

                // "full" means both channels at Full, the same pair as "amber", and getName writes
                // it back as "amber".
                case "full":
                case "amber":
                case "ambre":
                    red = ELaunchPadColorForce.Full;
                    green = ELaunchPadColorForce.Full;
                    break;

                case "orange":
                    red = ELaunchPadColorForce.Full;
                    green = ELaunchPadColorForce.Medium;
                    break;

                // Three spellings for no light at all; getName always writes this pair as "off".
                case "off":
                case "black":
                case "noir":
                    red = ELaunchPadColorForce.Off;
                    green = ELaunchPadColorForce.Off;
                    break;

                case "low":
                    red = ELaunchPadColorForce.Low;
                    green = ELaunchPadColorForce.Low;
                    break;

                case "medium":
                    red = ELaunchPadColorForce.Medium;
                    green = ELaunchPadColorForce.Medium;
                    break;

                // Example: "Low;Full" splits into two parts, each parsed case-insensitively as a
                // strength name, and sets the yellow pair. The IsDefined checks reject numeric
                // text that parses but names no member.
                default:    // Peut être des valeurs literales
                    string[] param = val.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Empty parts are dropped by the split, so "Low;" leaves one part and fails
                    // here, as does "Low;Full;Off" with three parts.
                    if (param.Length != 2) return false;    // Erreur

                    // An unknown name returns false. If the second part fails, red has already been
                    // changed.
                    ELaunchPadColorForce force;
                    if (Enum.TryParse(param[0], true, out force) && Enum.IsDefined(typeof(ELaunchPadColorForce), force))
                        red = force;
                    else
                        return false;
                    if (Enum.TryParse(param[1], true, out force) && Enum.IsDefined(typeof(ELaunchPadColorForce), force))
                        green = force;
                    else
                        return false;
                    break;
            }
            return true;
        }
    }
}
