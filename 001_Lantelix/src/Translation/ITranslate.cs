/*
 * The members that a translator offers its callers: strings by their dotted path, and the
 * translation of a Windows Forms control tree with or without a ToolTip holder.
 */
#region Using Directives
using System.Windows.Forms;
#endregion

namespace Lantelix.Translation
{
    public interface ITranslate
    {
        string GetString(params string[] ParamName);

        void TranslateForm(Control mycontrol);

        void TranslateForm(Control mycontrol, ToolTip tooltip);
    }
}
