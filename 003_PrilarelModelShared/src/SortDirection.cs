/*
 * Sort directions; None is last (2), so the default value is Ascending.
 */
namespace Prilarel.Model.Shared
{
    public enum SortDirection
    {
        Ascending,
        Descending,
        None
    }
}
