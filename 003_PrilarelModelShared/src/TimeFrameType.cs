/*
 * Time frame kinds: Days 0, DateRange 1, Hours 2.
 */
namespace Prilarel.Model.Shared
{
    public enum TimeFrameType
    {
        Days,
        DateRange,
        Hours
    }
}
