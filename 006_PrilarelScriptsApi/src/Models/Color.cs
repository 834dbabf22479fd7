using System;
using System.Diagnostics;
using System.Globalization;
using Prilarel.Core;
using DrawingColor = System.Drawing.Color;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents a color with alpha, red, green, and blue components.
/// </summary>
[Serializable]
[DebuggerDisplay("{Hex}")]
public readonly struct Color: IEquatable<Color>
{
    /// <summary>
    /// Represents a fully transparent color with no visible color components.
    /// </summary>
    public static readonly Color Transparent  = "#00ffffff";

    /// <summary>
    /// Represents the color white.
    /// </summary>
    public static readonly Color White        = "#ffffff";

    /// <summary>
    /// Represents a light gray color.
    /// </summary>
    public static readonly Color LightGray    = "#d1d4dc";

    /// <summary>
    /// Represents the color silver.
    /// </summary>
    public static readonly Color Silver       = "#b2b5be";

    /// <summary>
    /// Represents a cool gray color.
    /// </summary>
    public static readonly Color CoolGray     = "#9598a1";

    /// <summary>
    /// Represents a steel gray color.
    /// </summary>
    public static readonly Color SteelGray    = "#787b86";

    /// <summary>
    /// Represents a gunmetal gray color.
    /// </summary>
    public static readonly Color Gunmetal     = "#5d606b";

    /// <summary>
    /// Represents a gray color.
    /// </summary>
    public static readonly Color Gray         = "#808080";

    /// <summary>
    /// Represents a dim gray color, which is a shade of gray darker than medium gray.
    /// </summary>
    public static readonly Color DimGray      = "#696969";

    /// <summary>
    /// Represents a dark gray color.
    /// </summary>
    public static readonly Color DarkGray     = "#333333";

    /// <summary>
    /// Represents the color black.
    /// </summary>
    public static readonly Color Black        = "#000000";

    /// <summary>
    /// Represents the color red.
    /// </summary>
    public static readonly Color Red          = "#f23645";

    /// <summary>
    /// Represents the color orange.
    /// </summary>
    public static readonly Color Orange       = "#ff9800";

    /// <summary>
    /// Represents the color yellow.
    /// </summary>
    public static readonly Color Yellow       = "#ffeb3b";

    /// <summary>
    /// Represents the color green.
    /// </summary>
    public static readonly Color Green        = "#4caf50";

    /// <summary>
    /// Represents the teal green color, a shade of greenish-blue.
    /// </summary>
    public static readonly Color TealGreen    = "#089981";

    /// <summary>
    /// Represents the cyan color.
    /// </summary>
    public static readonly Color Cyan         = "#00bcd4";

    /// <summary>
    /// Represents the blue color.
    /// </summary>
    public static readonly Color Blue         = "#2962ff";

    /// <summary>
    /// Represents a deep purple color.
    /// </summary>
    public static readonly Color DeepPurple   = "#673ab7";

    /// <summary>
    /// Represents the color purple.
    /// </summary>
    public static readonly Color Purple       = "#7b1fa2";

    /// <summary>
    /// Represents the color pink.
    /// </summary>
    public static readonly Color Pink         = "#e91e63";

    /// <summary>
    /// Represents an uninitialized or default color value.
    /// </summary>
    public static readonly Color Empty        = default;

    /// <summary>
    /// Initializes a new instance of the <see cref="Color"/> struct with the specified color components.
    /// </summary>
    /// <param name="a">The alpha (transparency) component of the color.</param>
    /// <param name="r">The red component of the color.</param>
    /// <param name="g">The green component of the color.</param>
    /// <param name="b">The blue component of the color.</param>
    public Color(byte a, byte r, byte g, byte b)
    {
        this.A = a;
        this.R = r;
        this.G = g;
        this.B = b;
    }

    /// <summary>
    /// Gets the alpha (transparency) component of the color.
    /// </summary>
    public byte A { get; init; }

    /// <summary>
    /// Gets the red component of the color.
    /// </summary>
    public byte R { get; init; }

    /// <summary>
    /// Gets the green component of the color.
    /// </summary>
    public byte G { get; init; }

    /// <summary>
    /// Gets the blue component of the color.
    /// </summary>
    public byte B { get; init; }

    /// <summary>
    /// Gets the hexadecimal representation of the color value.
    /// </summary>
    /// <remarks>
    /// The string uses the ARGB format.
    /// </remarks>
    public string Hex => ToArgbHex();

    /// <inheritdoc/>
    public bool Equals(Color other)
    {
        // All four channels count, alpha included. Empty (alpha 0) is not equal to Black, which is
        // parsed from "#000000" with alpha 255, and Transparent is not equal to Empty either.
        return A == other.A
            && R == other.R
            && G == other.G
            && B == other.B;
    }

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        return obj is Color color && Equals(color);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // This combines the same four channels that Equals compares, so equal colors always hash
        // alike.
        return HashCode.Combine(A, R, G, B);
    }

    /// <summary>
    /// Returns the color represented as an 8-digit hexadecimal string in RGBA format.
    /// </summary>
    /// <remarks>
    /// This format includes the red, green, blue, and alpha (transparency) components of the color.
    /// </remarks>
    public string ToRgbaHex()
    {
        // Alpha goes in the low byte here. R=0x12, G=0x34, B=0x56, A=0xff gives "#123456ff".
        uint value = ((uint)this.R << 24) | ((uint)this.G << 16) | ((uint)this.B << 8) | this.A;
        return $"#{value:x8}";
    }

    /// <summary>
    /// Returns the alpha, red, green, and blue components of the color as a hexadecimal string.
    /// </summary>
    /// <remarks>
    /// The string is formatted as "#AARRGGBB", where each pair represents an 8-bit value: AA for alpha, RR for red, GG
    /// for green, and BB for blue.
    /// </remarks>
    public string ToArgbHex()
    {
        // Alpha goes in the high byte. The same color gives "#ff123456". The x8 format keeps
        // leading zeros, so a transparent color still yields eight digits.
        uint value = ((uint)this.A << 24) | ((uint)this.R << 16) | ((uint)this.G << 8) | this.B;
        return $"#{value:x8}";
    }

    /// <summary>
    /// Returns the color as a hexadecimal string in RGB ("#rrggbb") format, excluding the alpha component.
    /// </summary>
    public string ToRgbHex()
    {
        // Only 24 bits are formatted, so alpha is dropped and two colors differing only in opacity
        // give the same string.
        uint value = ((uint)this.R << 16) | ((uint)this.G << 8) | this.B;
        return $"#{value:x6}";
    }

    /// <summary>
    /// Creates a new color from the specified color, applying the given opacity level.
    /// </summary>
    /// <param name="color">The base color to use, excluding its alpha channel.</param>
    /// <param name="opacity">The opacity level to apply, where 0.0 is fully transparent and 1.0 is fully opaque. Values outside this range
    /// are clamped.</param>
    /// <returns>A new <see cref="Color"/> instance with the same red, green, and blue components as <paramref name="color"/>
    /// and an alpha value computed from <paramref name="opacity"/>.</returns>
    [GeneratorIgnore]
    public static Color New(Color color, float opacity)
    {
        // The value is clamped to 0..255 before the cast, and the cast truncates. Opacity 0.5
        // gives 127.5, which becomes alpha 127.
        var alpha = (byte)Math.Max(0, Math.Min(255 * opacity, 255));

        return new Color(alpha, color.R, color.G, color.B);
    }

    /// <summary>
    /// Creates an opaque color using the specified red, green, and blue component values.
    /// </summary>
    /// <param name="r">The intensity of the red component, ranging from 0 (no red) to 255 (maximum red).</param>
    /// <param name="g">The intensity of the green component, ranging from 0 (no green) to 255 (maximum green).</param>
    /// <param name="b">The intensity of the blue component, ranging from 0 (no blue) to 255 (maximum blue).</param>
    /// <returns>A new <see cref="Color"/> instance representing an opaque color defined by the specified red, green, and blue components.
    /// The alpha (transparency) component is set to 255.</returns>
    public static Color FromRgb(byte r, byte g, byte b)
    {
        // Always fully opaque. Use FromArgb or FromRgba to set alpha.
        return new Color(255, r, g, b);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Color"/> struct using the specified red, green, blue, and alpha
    /// components.
    /// </summary>
    /// <param name="r">The red component of the color, specified as a value between 0 and 255.</param>
    /// <param name="g">The green component of the color, specified as a value between 0 and 255.</param>
    /// <param name="b">The blue component of the color, specified as a value between 0 and 255.</param>
    /// <param name="a">The alpha (transparency) component of the color, specified as a value between 0 and 255.</param>
    /// <returns>A new <see cref="Color"/> instance corresponding to the specified red, green, blue, and alpha components.</returns>
    public static Color FromRgba(byte r, byte g, byte b, byte a)
    {
        // The parameters arrive as r, g, b, a but the constructor takes alpha first, hence the
        // reordering.
        return new Color(a, r, g, b);
    }

    /// <summary>
    /// Creates a color from the specified alpha, red, green, and blue component values.
    /// </summary>
    /// <param name="a">The alpha (transparency) component of the color, where 0 is fully transparent and 255 is fully opaque.</param>
    /// <param name="r">The red component of the color. Valid values range from 0 to 255.</param>
    /// <param name="g">The green component of the color. Valid values range from 0 to 255.</param>
    /// <param name="b">The blue component of the color. Valid values range from 0 to 255.</param>
    /// <returns>A <see cref="Color"/> instance representing the specified ARGB values.</returns>
    public static Color FromArgb(byte a, byte r, byte g, byte b)
    {
        return new Color(a, r, g, b);
    }

    /// <summary>
    /// Attempts to parse the specified hexadecimal color string and returns a value that indicates whether the parsing
    /// succeeded.
    /// </summary>
    /// <param name="hex">A string containing the hexadecimal color representation to parse. Can be in RGB or ARGB format.</param>
    /// <param name="color">When this method returns, contains the parsed color if the parsing succeeded; otherwise, contains the
    /// default value for <see cref="Color"/>.</param>
    /// <returns>true if the parsing succeeded; otherwise, false.</returns>
    public static bool TryParseHex(string hex, out Color color)
    {
        // Leading '#' characters are removed first, then surrounding whitespace, so "#ff8800" and
        // "ff8800" parse alike.
        hex = hex.TrimStart('#').Trim();

        // The out value is set before any early return, so every failing path leaves Empty.
        color = Empty;

        if (string.IsNullOrWhiteSpace(hex))
            return false;

        // A 3-digit shorthand doubles each digit, so "f80" becomes "ff8800", opaque. Six digits
        // are opaque, eight are read as AARRGGBB, and any other length fails.
        var value = hex.Length switch
        {
            3 => FromRgb(new string(hex[0], 2) + new string(hex[1], 2) + new string(hex[2], 2)),
            6 => FromRgb(hex),
            8 => FromArgb(hex),
            _ => null,
        };

        // The helpers return null when the text is not valid hex digits.
        if (value is not null)
        {
            color = value.Value;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Attempts to parse the specified color name and returns a value indicating whether the operation succeeded.
    /// </summary>
    /// <remarks>If the color name is recognized, the method returns true and sets <paramref name="color"/> to
    /// the corresponding <see cref="Color"/> value. Color names are case-insensitive.</remarks>
    /// <param name="name">The name of the color to parse. This can be a predefined color name or a web color name.</param>
    /// <param name="color">When this method returns, contains the parsed <see cref="Color"/> if the operation succeeds; otherwise, contains
    /// the default value for <see cref="Color"/>.</param>
    /// <returns>true if the color name was successfully parsed; otherwise, false.</returns>
    public static bool TryParseFromName(string name, out Color color)
    {
        name = name.Trim();

        color = Empty;

        if (string.IsNullOrEmpty(name))
            return false;

        // Unrecognised names come back from System.Drawing with IsKnownColor false, which is
        // treated as failure.
        var drawingColor = DrawingColor.FromName(name);

        if (drawingColor.IsKnownColor)
        {
            color = FromDrawingColor(drawingColor);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Retrieves a <see cref="Color"/> instance based on the specified color name.
    /// </summary>
    /// <remarks>
    /// If the <paramref name="colorName"/> is not recognized and a <paramref name="fallbackColorName"/> is provided,
    /// the method attempts to parse the fallback color name. Returns <see cref="Empty"/> if neither color name is valid.
    /// </remarks>
    /// <param name="colorName">The name of the color to retrieve. This parameter is case-insensitive and must correspond to a valid color name.</param>
    /// <param name="fallbackColorName">The name of the fallback color to use if <paramref name="colorName"/> is invalid or not recognized.
    /// This parameter is optional and defaults to <see langword="null"/>.</param>
    /// <returns>A <see cref="Color"/> instance corresponding to the specified <paramref name="colorName"/>.
    /// If <paramref name="colorName"/> is invalid and <paramref name="fallbackColorName"/> is valid, returns the fallback color.
    /// If both are invalid, returns <see cref="Empty"/>.</returns>
    public static Color FromName(string colorName, string fallbackColorName = null)
    {
        // The fallback is tried only when the first name fails and the fallback is non-empty.
        // Otherwise the result is Empty.
        return TryParseFromName(colorName, out var color) ? color :
            !string.IsNullOrEmpty(fallbackColorName) && TryParseFromName(fallbackColorName, out color) ? color :
                Empty;
    }

    /// <summary>
    /// Attempts to parse the specified string as either a hexadecimal color value or a named color, and returns a value
    /// indicating whether the operation succeeded.
    /// </summary>
    /// <remarks>The method first attempts to parse the input as a hexadecimal color in formats such as "#RRGGBB" or "RRGGBB". If unsuccessful, it tries to parse the input as a named color (for example, "Red", "Blue"), matching common web color names. If both parsing attempts fail and a non-empty <paramref name="fallbackColorName"/> is provided, it tries to parse the fallback color name instead.
    /// If none of these succeed, the method returns false.</remarks>
    /// <param name="hexOrName">The string to parse. This can be either a hexadecimal color code (such as "#RRGGBB" or "RRGGBB") or a named color (such as "Red" or "Blue").</param>
    /// <param name="fallbackColorName">The name of the fallback color to use if the initial parse attempt fails. This parameter is optional and can be set to null if no fallback is desired.</param>
    /// <param name="color">When this method returns true, contains the parsed color. If the method returns false, contains the default value for <see cref="Color"/>. This parameter is passed uninitialized.</param>
    /// <returns>true if the string was successfully parsed as a color; otherwise, false.</returns>
    public static bool TryParse(string hexOrName, string fallbackColorName, out Color color)
    {
        // Hex is tried before names, so any 3, 6 or 8 character string of hex digits is read as a
        // hex color and never looked up as a name.
        if (TryParseHex(hexOrName, out var result))
        {
            color = result;

            return true;
        }
        else if (TryParseFromName(hexOrName, out result))
        {
            color = result;

            return true;
        }
        else if (!string.IsNullOrEmpty(fallbackColorName) && TryParseFromName(fallbackColorName, out result))
        {
            color = result;

            return true;
        }

        // This keeps the contract that a false result always leaves Empty in the out value.
        color = Empty;

        return false;
    }

    /// <summary>
    /// Converts a <see cref="DrawingColor"/> value to a <see cref="Color"/>, preserving the alpha, red, green, and blue
    /// components.
    /// </summary>
    /// <param name="color">The color to convert. The alpha, red, green, and blue values are copied to the resulting instance.</param>
    /// <returns>A new <see cref="Color"/> instance with the same channel values as the specified <paramref name="color"/>.</returns>
    public static Color FromDrawingColor(DrawingColor color)
    {
        // Named System.Drawing colors lose their name here; only the four channel values carry
        // over.
        return new Color(color.A, color.R, color.G, color.B);
    }

    [GeneratorIgnore]
    private static Color? FromRgba(string hex)
    {
        // This reads RRGGBBAA, with alpha in the low byte. "11223344" gives r 0x11, g 0x22, b
        // 0x33, a 0x44. Each byte cast keeps only the low 8 bits of the shifted value.
        uint? value = uint.TryParse(hex, NumberStyles.HexNumber, null, out var parsed) ? parsed : null;

        if (value is null)
            return null;

        return new Color(
            a: (byte)value.Value,
            r: (byte)(value.Value >> 24),
            g: (byte)(value.Value >> 16),
            b: (byte)(value.Value >> 8)
        );
    }

    [GeneratorIgnore]
    private static Color? FromArgb(string hex)
    {
        // This reads AARRGGBB. "80ff0000" gives alpha 0x80 with red 0xff and no green or blue.
        uint? value = uint.TryParse(hex, NumberStyles.HexNumber, null, out var parsed) ? parsed : null;

        if (value is null)
            return null;

        return new Color(
            a: (byte)(value.Value >> 24),
            r: (byte)(value.Value >> 16),
            g: (byte)(value.Value >> 8),
            b: (byte)value.Value);
    }

    [GeneratorIgnore]
    private static Color? FromRgb(string hex)
    {
        // For six digits the top byte of the parsed value is zero and is ignored. "ff8800" gives r
        // 0xff, g 0x88, b 0x00 with alpha fixed at 255.
        uint? value = uint.TryParse(hex, NumberStyles.HexNumber, null, out var parsed) ? parsed : null;

        if (value is null)
            return null;

        return new Color(
            a: 255,
            r: (byte)(value.Value >> 16),
            g: (byte)(value.Value >> 8),
            b: (byte)value.Value);
    }

    /// <summary>
    /// Converts a string representation of a color in hexadecimal format to a Color instance.
    /// If the string is not a valid hexadecimal color, it defaults to green.
    /// </summary>
    /// <param name="hex">The string to convert to a Color object.</param>
    public static implicit operator Color(string hex)
    {
        // Any text that is neither hex nor a known name becomes System.Drawing's named Green, not
        // the Color.Green field above. The predefined color fields are built through this
        // conversion.
        TryParse(hex, "Green", out var color);

        return color;
    }

    /// <summary>
    /// Converts a System.Drawing.Color to a Color instance.
    /// </summary>
    /// <param name="color">The color to convert.</param>
    public static implicit operator Color(DrawingColor color)
    {
        return new Color(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Converts a Color instance to a System.Drawing.Color.
    /// </summary>
    /// <param name="color">The color to convert.</param>
    public static implicit operator DrawingColor(Color color)
    {
        // Each byte is widened to int for System.Drawing. Any value built here is in 0..255, so it
        // is always within range.
        return DrawingColor.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Converts the specified byte array to a Color instance.
    /// </summary>
    /// <param name="bytes">The byte array containing the color components. The array must have a length of either 3 or 4. For a 3-byte
    /// array, the values are interpreted as RGB order; for a 4-byte array, they are interpreted as RGBA order.</param>
    public static implicit operator Color(byte[] bytes)
    {
        // Four bytes are read as R, G, B, A with alpha last. Three bytes are opaque RGB. Any other
        // length throws.
        return bytes.Length switch
        {
            4 => new(bytes[3], bytes[0], bytes[1], bytes[2]), // RGBA
            3 => new(255, bytes[0], bytes[1], bytes[2]), // RGB
            _ => throw new InvalidOperationException(),
        };
    }

    /// <summary>
    /// This always yields four bytes in R, G, B, A order, matching the 4-byte case of the reverse
    /// conversion, so a round trip keeps alpha.
    /// </summary>
    public static implicit operator byte[](Color color)
    {
        return [color.R, color.G, color.B, color.A];
    }

    /// <summary>
    /// Determines whether two specified instances of <see cref="Color"/> are equal.
    /// </summary>
    /// <param name="left">The first color to compare.</param>
    /// <param name="right">The second color to compare.</param>
    /// <returns>true if the values of <paramref name="left"/> and <paramref name="right"/> are equal; otherwise, false.</returns>
    public static bool operator ==(Color left, Color right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Determines whether two specified color values are not equal.
    /// </summary>
    /// <param name="left">The first color to compare.</param>
    /// <param name="right">The second color to compare.</param>
    /// <returns>true if the values of <paramref name="left"/> and <paramref name="right"/> are not equal; otherwise, false.</returns>
    public static bool operator !=(Color left, Color right)
    {
        return !(left == right);
    }
}
