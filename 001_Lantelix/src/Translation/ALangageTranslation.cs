/*
 * Holds one language's translations as a flat dictionary of lower-cased dotted keys and applies
 * them to a Windows Forms control tree through reflection. A subclass fills the dictionary by
 * calling Add from InitTranlation, which the base constructor runs. TranslateForm walks the form,
 * its child controls, tool strip items, menu drop-downs and tab pages, and builds a key prefix for
 * each element. SetProperty then writes every matching string, int or float property and, when a
 * ToolTip is given, the control's tooltip text. GetString reads the same dictionary by joining
 * path parts.
 */
#region Using Directives
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
#endregion

namespace Lantelix.Translation
{

    /// <summary>
    /// Permet la traduction automatique d'un langage dans un form
    /// </summary>
    public abstract class ALangageTranslation : ITranslate
    {

        /// <summary>
        /// Force l'initialisation de la traduction de la langue
        /// </summary>
        public abstract void InitTranlation();
        /// <summary>
        /// Retourne la culture associé a cette langue (exemple: fr)
        /// </summary>
        public abstract string Culture { get; }

        /// <summary>
        /// Add lower-cases every key and every lookup lower-cases its key, so matching ignores
        /// case; the translated values keep their case.
        /// </summary>
        private Dictionary<string, string> lst_translate = new Dictionary<string, string>();

        public ALangageTranslation()
        {
            // Runs from the base constructor, before the body of any subclass constructor, so the
            // keys added there are ready as soon as the object exists.
            InitTranlation();
        }
        /// <summary>
        /// Ajoute une clé de traduciton
        /// </summary>
        /// <param name="paramname">Nom de la clé</param>
        /// <param name="text">Texte tradui</param>
        protected virtual void Add(string paramname, string text)
        {
            // Dictionary.Add throws ArgumentException when the same key, ignoring case, is added
            // twice.
            lst_translate.Add(paramname.ToLower(), text);
        }

        /// <summary>
        /// Retourne le texte traduit
        /// </summary>
        /// <param name="ParamName">Path de la traduction</param>
        /// <returns>Texte traduit</returns>
        public virtual string GetString(params string[] ParamName)
        {

            // Parts are lower-cased and joined with dots, so GetString("MainForm", "btnOk",
            // "Text") looks up "mainform.btnok.text"; an unknown key gives null rather than
            // throwing.
            string path = "";
            foreach (string p in ParamName)
            {
                if (path != "")
                { path += "."; }
                path += p.ToLower();
            }

            if (lst_translate.ContainsKey(path))
            {
                return lst_translate[path];
            }

            return null;
        }

        /// <summary>
        /// Traduit les forms selon les langages ajouté dans le constructeur
        /// </summary>
        public virtual void TranslateForm(Control mycontrol)
        {
            TranslateForm(mycontrol, null);
        }

        /// <summary>
        /// Traduit les forms selon les langages ajouté dans le constructeur
        /// </summary>
        public virtual void TranslateForm(Control mycontrol, ToolTip tooltip)
        {
            // The form's own name starts every key, and the form itself is translated from keys
            // such as "mainform.text".
            string paramname = mycontrol.Name + ".";
            SetProperty(mycontrol, tooltip, paramname);

            // start=true keeps TranslateControl from applying the form's properties a second time
            // under a doubled prefix.
            TranslateControl(mycontrol, tooltip, paramname, true);
        }

        /// <summary>
        /// Fonction récursive pour traduire un conteneur
        /// </summary>
        /// <param name="ctrl">Conteneur</param>
        /// <param name="name">Nom de l'objet parent</param>
        private void ForEachContainer(Control.ControlCollection ctrl, ToolTip tooltip, string name)
        {
            foreach (Control c in ctrl)
            {
                TranslateControl(c, tooltip, name, false);
            }
        }

        /// <summary>
        /// Fonction récursive pour traduire un conteneur
        /// </summary>
        /// <param name="ctrl">Conteneur</param>
        /// <param name="name">Nom de l'objet parent</param>
        private void ForEachContainer(TabControl.TabPageCollection ctrl, ToolTip tooltip, string name)
        {
            foreach (TabPage c in ctrl)
            {
                TranslateControl(c, tooltip, name, false);
            }
        }

        /// <summary>
        /// Child controls keep their parent's prefix, so a button "btnOk" inside any panel of form
        /// "MainForm" is found under "mainform.btnok.". Only a UserControl below the form adds its
        /// own name to its children's prefix, giving keys like "mainform.myuc.label1.".
        /// </summary>
        private void TranslateControl(Control c, ToolTip tooltip, string name, bool start)
        {
            if (!start)
            {
                SetProperty(c, tooltip, name + c.Name + ".");
            }

            if ( (!start) && (c is UserControl) )
            {
                ForEachContainer(c.Controls, tooltip, name + c.Name + ".");
            }
            else
            { ForEachContainer(c.Controls, tooltip, name); }

            // StatusStrip derives from ToolStrip, so the cast succeeds for both; the items take
            // the strip's prefix, not the strip's name.
            if (c is ToolStrip || c is StatusStrip)
            {

                ForEachContainer(((c as ToolStrip).Items), tooltip, name);
            }
            if (c is TabControl)
            {
                ForEachContainer((c as TabControl).TabPages, tooltip, name);
            }
        }

        /// <summary>
        /// Fonction récursive pour traduire un conteneur
        /// </summary>
        /// <param name="ctrl">Conteneur</param>
        /// <param name="name">Nom de l'objet parent</param>
        private void ForEachContainer(ToolStripItemCollection ctrl, ToolTip tooltip, string name)
        {
            // Tool strip items are not controls, so SetProperty sets no ToolTip entry for them;
            // their ToolTipText string property can still be set by AffectProperty from a key
            // ending in ".tooltiptext".
            foreach (ToolStripItem c in ctrl)
            {
                SetProperty(c, tooltip, name + c.Name + ".");

                if (c is ToolStripMenuItem)
                {
                    ToolStripMenuItem t = c as ToolStripMenuItem;
                    // Drop-down items recurse with the same prefix, so menu entries at any depth
                    // are keyed directly under the form, e.g. "mainform.mnusave.text".
                    ForEachContainer(t.DropDownItems, tooltip, name);
                }
            }
        }

        /// <summary>
        /// Retourne les éléments a traduire
        /// </summary>
        private string[] ParamList(object o, string paramname)
        {
            // Two prefixes are tried in order: the element's lower-cased type name such as
            // "button.", so a key like "button.text" reaches every Button, then the element's path.
            // The path is applied second, so its value is the one that stays when both keys exist.
            string[] list = new string[2];
            list[0] = (o.GetType().Name + ".").ToLower();
            list[1] = paramname.ToLower();
            return list;
        }

        /// <summary>
        /// Affect les propriétés de la traductions a l'élément demandé
        /// </summary>
        private void SetProperty(object o, ToolTip tooltip, string paramname)
        {
            foreach (string item in ParamList(o, paramname))
            {
                AffectProperty(o, item);
            }

            //Ajoute le tooltip
            if (tooltip != null && o is Control)
            {
                // paramname already ends with a dot, so once GetString lower-cases it the key is
                // e.g. "mainform.btnok.tooltip".
                string tooltiptext = GetString(paramname + "ToolTip");

                if (!string.IsNullOrEmpty(tooltiptext))
                {
                    tooltip.SetToolTip((o as Control), tooltiptext);
                }
            }
        }

        /// <summary>
        /// Traduit les variables demandés
        /// </summary>
        private void AffectProperty(object o, string text)
        {
            // Only public properties that can be both read and written are considered; the key is
            // the prefix plus the lower-cased property name.
            foreach (PropertyInfo p in o.GetType().GetProperties())
            {
                if (p.CanRead && p.CanWrite)
                {
                    string paramname = text + p.Name.ToLower();
                    if (p.PropertyType == typeof(string))
                    {
                        if (lst_translate.ContainsKey(paramname))
                        {
                            p.SetValue(o, lst_translate[paramname], null);
                        }
                    }
                    else if (p.PropertyType == typeof(int))
                    {
                        if (lst_translate.ContainsKey(paramname))
                        {
                            // int.Parse and float.Parse throw FormatException on text that does
                            // not parse; nothing here catches it, so the walk stops at that
                            // element. Decimals are read with a dot, whatever the machine's culture.
                            p.SetValue(o,
                                int.Parse(lst_translate[paramname]), null);
                        }
                    }
                    else if (p.PropertyType == typeof(float))
                    {
                        if (lst_translate.ContainsKey(paramname))
                        {
                            p.SetValue(o,
                                float.Parse(lst_translate[paramname], CultureInfo.InvariantCulture), null);
                        }
                    }
                }
            }
        }

    }
}
