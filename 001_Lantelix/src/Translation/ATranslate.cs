/*
 * Picks one ALangageTranslation out of several registered by culture and forwards lookups and form
 * translation to it. The constructor resolves two user cultures, a full one such as "fr-ca" and a
 * language-only one such as "fr", and then calls InitTranslator. Add registers translators under
 * their lower-cased Culture. GetString and TranslateForm each try the full culture, then the
 * language, then the default culture, and both swallow any exception; GetString goes on to the
 * next culture when a translator lacks the key.
 */
#region Using Directives
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion

namespace Lantelix.Translation
{
    public abstract class ATranslate : ITranslate
    {
        /// <summary>
        /// Culture récupéré par défaut
        /// </summary>
        private string user_culture;
        /// <summary>
        /// Culture + Local recupéré par défaut
        /// </summary>
        private string user_culture_local;

        /// <summary>
        /// Initalisation du traducteur
        /// </summary>
        protected abstract void InitTranslator();

        /// <summary>
        /// Definie la langue par défaut
        /// </summary>
        private string defaut_culture = "en";

        private Dictionary<string, ALangageTranslation> lst_language = new Dictionary<string, ALangageTranslation>();

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="defaut_culture">Définie la culture par défaut du programme</param>
        protected ATranslate(string defaut_culture)
        {
            Init(defaut_culture, null);
        }
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="defaut_culture">Définie la culture par défaut du programme</param>
        /// <param name="user_culture">Force une culture Utilisateur</param>
        protected ATranslate(string defaut_culture, string user_culture)
        {
            Init(defaut_culture,user_culture);
        }

        private void Init(string defaut_culture, string user_culture)
        {
            // Lower-cased like the keys that Add registers, so "EN" finds the "en" translator.
            this.defaut_culture = defaut_culture.ToLower();

            string gen_user_culture;
            if (user_culture != null)
            {
                gen_user_culture = user_culture.ToLower();
            }
            else
            {
                // CurrentCulture.Name has the form "fr-CA"; for the invariant culture it is empty,
                // and both user cultures then become "".
                gen_user_culture = CultureInfo.CurrentCulture.Name;
            }

            user_culture_local = gen_user_culture.ToLower();

            if (gen_user_culture.Length >= 3)
            {
                // Only names of three or more characters are split, so "fr-CA" becomes "fr" and a
                // bare "fr" is kept; user_culture_local keeps the full lower-cased name.
                gen_user_culture = gen_user_culture.Split('-')[0];
            }

            this.user_culture = gen_user_culture.ToLower();

            // Runs last, so an override can already read Culture.
            InitTranslator();


        }

        /// <summary>
        /// Retourne la culture général du poste
        /// </summary>
        public string Culture
        {
            get { return user_culture; }
        }

        /// <summary>
        /// Ajoute un traducteur
        /// </summary>
        public virtual void Add(ALangageTranslation translator)
        {
            // Registering two translators with the same culture, ignoring case, throws
            // ArgumentException.
            lst_language.Add(translator.Culture.ToLower(), translator);
        }

        /// <summary>
        ///  Obtention des string dans la culture demandé. Si non trouvé renvoi toute
        ///  les combinaisons dans les autre cultures en essayant de conserver une
        ///  cohérence linguistique.
        /// </summary>
        public virtual string GetString(params string[] ParamName)
        {
            try
            {
                string text = null;
                // A key missing from one culture's translator is looked up in the next one. When it
                // is found nowhere and the default has no translator, the KeyNotFoundException is
                // caught and null is returned.
                if (user_culture_local != null && lst_language.ContainsKey(user_culture_local))
                {
                    text = lst_language[user_culture_local].GetString(ParamName);
                }
                if (text == null && user_culture != null && lst_language.ContainsKey(user_culture))
                {
                    text = lst_language[user_culture].GetString(ParamName);
                }
                if (text == null)
                {
                    text = lst_language[defaut_culture].GetString(ParamName);
                }
                return text;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Traduit le programme
        /// </summary>
        /// <param name="mycontrol">Contrôle parant</param>
        public virtual void TranslateForm(Control mycontrol)
        {
            TranslateForm(mycontrol, null);
        }

        /// <summary>
        /// Traduit le programme
        /// </summary>
        /// <param name="mycontrol">Contrôle parant</param>
        /// <param name="tooltip">Contrôle conteneur de ToolTip ou null</param>
        public virtual void TranslateForm(Control mycontrol, ToolTip tooltip)
        {
            // Exceptions from the chosen translator, such as a FormatException raised while
            // setting a numeric property, are swallowed, so the form can be left partly
            // translated.
            try
            {
                if (lst_language.ContainsKey(user_culture_local))
                {
                    lst_language[user_culture_local].
                        TranslateForm(mycontrol, tooltip);
                }
                else if (lst_language.ContainsKey(user_culture))
                {
                    lst_language[user_culture].
                        TranslateForm(mycontrol, tooltip);
                }
                else
                {
                    lst_language[defaut_culture].
                        TranslateForm(mycontrol, tooltip);
                }
            }
            catch (System.Exception)
            {
            }

        }

    }
}
