namespace Prilarel.Scripts.Api.Interfaces;

/// <summary>
/// A read-only series of values by bar index, such as a price series or a plot.
/// </summary>
public interface ISeries<out T> : IReadOnlyList<T>
{
}
