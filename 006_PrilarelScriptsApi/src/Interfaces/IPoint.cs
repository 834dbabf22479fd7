/*
 * Mutable two-dimensional point with settable X and Y coordinates.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IPoint
{
    double X { get; set; }
    double Y { get; set; }
}
