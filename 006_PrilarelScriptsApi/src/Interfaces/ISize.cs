/*
 * Read-only width and height, used by charts and by drawing-context size and text measurement.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface ISize
{
    double Height { get; }
    double Width { get; }
}
