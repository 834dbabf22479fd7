/*
 * Snap targets; None is 3, so the default value is Close.
 */
namespace Prilarel.Model.Shared
{
    public enum SnapModeType
    {
        Close,
        High,
        Low,
        None,
        Open
    }
}
