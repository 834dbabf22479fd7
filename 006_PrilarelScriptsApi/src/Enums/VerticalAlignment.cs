/*
 * Vertical placement choices with explicit values: Top 0, Center 1, Bottom 2.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum VerticalAlignment
{
    Top = 0,
    Center = 1,
    Bottom = 2
}
