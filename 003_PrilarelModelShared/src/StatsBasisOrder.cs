/*
 * Which order statistics are based on: Entry 0 or Exit 1.
 */
namespace Prilarel.Model.Shared
{
    public enum StatsBasisOrder
    {
        Entry,
        Exit
    }
}
