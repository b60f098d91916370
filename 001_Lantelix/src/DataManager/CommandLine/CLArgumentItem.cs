/*
 * A list of string values that keeps a reference to the CLArgument given to its constructor,
 * readable and replaceable through Argument.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace Lantelix.DataManager.CommandLine
{
    public class CLArgumentItem : List<string>
    {

        private CLArgument argument;

        /// <summary>
        /// Retourne le CL Argument associé
        /// </summary>
        public CLArgument Argument
        {
            get { return argument; }
            set { argument = value; }
        }

        public CLArgumentItem(CLArgument argument)
        {
            this.argument = argument;
        }

    }
}
