/*
 * Option side: Call is 0 and Put is 1.
 */
namespace Prilarel.Model.Shared
{
    public enum OptionType
    {
        Call,
        Put
    }
}
