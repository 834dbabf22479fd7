/*
 * Creates a window with the given title and returns it as an untyped object.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IWindowProvider
{
    object CreateWindow(string title);
}
