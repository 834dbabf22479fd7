/*
 * Column kinds for item data grids, from Boolean to Time, numbered 0 to 9.
 */
namespace Prilarel.Model.Shared
{
    public enum ItemDataGridColumnType
    {
        Boolean,
        Button,
        Currency,
        Date,
        DateTime,
        Number,
        Option,
        Percent,
        String,
        Time
    }
}
