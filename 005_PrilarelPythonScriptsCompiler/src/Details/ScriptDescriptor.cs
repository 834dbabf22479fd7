namespace Prilarel.Python.ScriptsCompiler.Details;

/// <summary>
/// A descriptor of a Python script class: one property of the generated C# class, named
/// <see cref="PropertyName"/> and typed <see cref="PropertyType"/>. Mapped from ScriptDescriptorDto.
/// </summary>
public abstract class ScriptDescriptor
{
    public string PropertyName { get; set; } = string.Empty;

    public string PropertyType { get; set; } = string.Empty;
}

/// <summary>
/// A parameter the user sets. Mapped from ScriptParameterDto.
/// </summary>
public sealed class ScriptParameter : ScriptDescriptor
{
    public string? GroupName { get; set; }

    public string? Description { get; set; }

    public string ParameterName { get; set; } = string.Empty;

    public bool? ShowInSignature { get; set; }

    public int? Order { get; set; }

    public ScriptNumericRange? NumericRange { get; set; }
}

/// <summary>
/// Allowed range and step of a numeric parameter. Mapped from ScriptNumericRangeDto.
/// </summary>
public sealed class ScriptNumericRange
{
    public double Step { get; set; }

    public double MinValue { get; set; }

    public double MaxValue { get; set; }
}

/// <summary>
/// A plotted series of an indicator. Mapped from ScriptPlotDto.
/// </summary>
public sealed class ScriptPlot : ScriptDescriptor
{
    public string PlotName { get; set; } = string.Empty;
}

/// <summary>
/// An input series of a script. Mapped from ScriptSourceDto.
/// </summary>
public sealed class ScriptSource : ScriptDescriptor
{
    public string SourceName { get; set; } = string.Empty;
}
