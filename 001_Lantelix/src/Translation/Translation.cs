/*
 * Concrete translator whose InitTranslator does nothing; language translators are registered
 * afterwards through Add, which only forwards to ATranslate.Add.
 */
#region Using Directives
#endregion

namespace Lantelix.Translation
{
    public class Translation : ATranslate, ITranslate
    {

        public Translation(string defaut_culture)
            : base(defaut_culture) { }

        public Translation(string defaut_culture, string user_culture)
            : base(defaut_culture,user_culture) { }
        
        protected override void InitTranslator()
        { }

        public override void Add(ALangageTranslation translator)
        {
            base.Add(translator);
        }

    }
}
