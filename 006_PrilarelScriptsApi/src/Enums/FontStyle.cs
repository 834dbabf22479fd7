/*
 * Font slant choices for text: italic, normal or oblique.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum FontStyle
{
    Italic,
    Normal,
    Oblique
}
