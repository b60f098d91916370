/*
 * A plain list of CLArgumentItem entries with no members of its own.
 */
using System.Collections.Generic;

namespace Lantelix.DataManager.CommandLine
{
    public class CLArgumentItemList : List<CLArgumentItem>
    {
        public CLArgumentItemList() : base() {}
    }
}
