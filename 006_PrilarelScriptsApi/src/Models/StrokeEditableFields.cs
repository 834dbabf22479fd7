/*
 * Bit flags for the editable stroke fields; All evaluates to 15, which sets all four bits.
 */
namespace Prilarel.Scripts.Api.Models;

[Flags]
public enum StrokeEditableFields
{
    Color = 1 << 0,
    IsVisible = 1 << 1,
    Thickness = 1 << 2,
    LineStyle = 1 << 3,
    All = ~(~0 << 4)
}
