/*
 * Vertical price scale: the price range, price formatting, and conversion between values and Y
 * coordinates.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IChartScale
{
    double MaxPrice { get; }
    double MinPrice { get; }
    string FormatPrice(double value);
    double GetYCoordinateByValue(double value);
    double GetValueByYCoordinate(double y);
}
