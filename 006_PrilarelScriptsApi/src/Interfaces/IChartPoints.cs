namespace Prilarel.Scripts.Api.Interfaces;

/// <summary>
/// A chart point that holds both a data position (Time, Value) and, through IPoint, a pixel
/// position (X, Y).
/// </summary>
public interface IChartPoint : IPoint
{
    /// <summary>
    /// The bar index of this data point.
    /// </summary>
    int Index { get; }

    /// <summary>
    /// The X (time/date) value of this data point.
    /// </summary>
    IComparable Time { get; set; }

    /// <summary>
    /// The Y (value) value of this data point.
    /// </summary>
    IComparable Value { get; set; }
}

/// <summary>
/// A read-only list that also allows points to be appended.
/// </summary>
public interface IChartPoints : IReadOnlyList<IChartPoint>
{
    /// <summary>
    /// The X value is a time or date and the Y value is a price, both passed as IComparable.
    /// </summary>
    void Add(IComparable xDataValue, IComparable yDataValue);
}
