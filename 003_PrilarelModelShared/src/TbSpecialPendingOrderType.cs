/*
 * Special pending order kinds with explicit values 0 (None) to 3.
 */
namespace Prilarel.Model.Shared
{
    public enum TbSpecialPendingOrderType
    {
        None = 0,
        Close = 1,
        Reverse = 2,
        BreakEven = 3
    }
}
