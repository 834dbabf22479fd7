/*
 * Line appearance that defaults to blue, solid, thickness 1, visible and all fields editable.
 */
using Prilarel.Core.Enums;

namespace Prilarel.Scripts.Api.Models
{
    public sealed record Stroke
    {
        public Color Color { get; set; } = Color.Blue;
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;
        public int Thickness { get; set; } = 1;
        public bool IsVisible { get; set; } = true;

        public StrokeEditableFields EditableFields { get; set; } = StrokeEditableFields.All;
    }
}
