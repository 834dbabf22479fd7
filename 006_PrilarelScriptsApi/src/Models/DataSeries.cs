namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents a series of numerical data for plotting in a chart.
/// </summary>
public class DataSeries : Series<double>
{
    /// <summary>
    /// Represents a default constructor.
    /// </summary>
    public DataSeries()
        : base(double.NaN)
    {
    }
}
