/*
 * A command-line argument, the key against which a CLArgumentItem holds its values.
 */
namespace Lantelix.DataManager.CommandLine
{
    public class CLArgument
    {
    }
}
