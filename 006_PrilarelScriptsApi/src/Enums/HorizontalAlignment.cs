/*
 * Horizontal placement choices: Left is 0, Center 1, Right 2.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum HorizontalAlignment
{
    Left,
    Center,
    Right
}
