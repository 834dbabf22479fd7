using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents a font with specified family name, size, style, and weight.
/// </summary>
public record Font
{
    /// <summary>
    /// Gets or sets the family name of the font. Defaults to "Segoe UI".
    /// </summary>
    public string FamilyName { get; set; } = "Segoe UI";

    /// <summary>
    /// Gets or sets the size of the font in points. Defaults to 12.
    /// </summary>
    public int Size { get; set; } = 12;

    /// <summary>
    /// Gets or sets the style of the font, such as Normal or Italic. Defaults to FontStyle.Normal.
    /// </summary>
    public FontStyle Style { get; set; } = FontStyle.Normal;

    /// <summary>
    /// Gets or sets the weight of the font, such as Bold or Light. Defaults to FontWeight.Regular.
    /// </summary>
    public FontWeight Weight { get; set; } = FontWeight.Regular;

    /// <summary>
    /// Initializes a new instance of the <see cref="Font"/> record with the specified values.
    /// </summary>
    /// <param name="familyName">The family name of the font.</param>
    /// <param name="size">The size of the font in points.</param>
    /// <param name="style">The style of the font.</param>
    /// <param name="weight">The weight of the font.</param>
    public Font(
        string familyName = "Segoe UI",
        int size = 12,
        FontStyle style = FontStyle.Normal,
        FontWeight weight = FontWeight.Regular)
    {
        // Property initializers run first and these assignments overwrite them. The parameter
        // defaults must therefore match the initializers, or new Font() and new Font(size: 14)
        // would start from different values. A call with no arguments binds to the parameterless
        // constructor, which keeps the initializer values.
        FamilyName = familyName;
        Size = size;
        Style = style;
        Weight = weight;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Font"/> record with default values.
    /// </summary>
    public Font()
    {
    }
}
