/*
 * Mutable width and height pair; the parameterless constructor starts both at zero.
 */
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

public struct Size : ISize
{
    public double Height { readonly get; set; }

    public double Width { readonly get; set; }

    public Size()
    {
        Height = 0;
        Width = 0;
    }

    public Size(double width, double height)
    {
        Width = width;
        Height = height;
    }
}
