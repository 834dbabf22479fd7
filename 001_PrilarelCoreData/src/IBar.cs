namespace Prilarel.Core.Data;

public interface IBar
{
    BarId BarId { get; }
}

/// <summary>
/// A bar whose prices and volume can be replaced, giving a new bar of the same type.
/// </summary>
public interface IAdjustableBar<out TBar> : IBar
            where TBar : class, IAdjustableBar<TBar>
{
    double Open { get; }
    double High { get; }
    double Low { get; }
    double Close { get; }
    double Volume { get; }

    /// <summary>
    /// The volume stays as it is.
    /// </summary>
    TBar With(double open, double high, double low, double close);

    TBar With(double open, double high, double low, double close, double volume);
}
