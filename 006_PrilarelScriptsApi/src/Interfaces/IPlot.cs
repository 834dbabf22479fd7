/*
 * Plot line styling: color, line style, thickness and visibility. Name is excluded from JSON
 * serialization.
 */
using System.Text.Json.Serialization;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Interfaces;

public interface IPlot
{
    [JsonIgnore]
    string Name { get; }
    Color Color { get; }
    LineStyle LineStyle { get; }
    int Thickness { get; }
    bool IsVisible { get; }
}
