// Stand-in for the trading platform: the rendering surface handed to OnRender. It draws nothing
// and prints each draw call with its pixel coordinates instead.
using System.Globalization;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Host;

internal sealed class ConsoleDrawingContext(ISize renderSize) : IDrawingContext
{
    public ISize RenderSize => renderSize;

    /// <summary>
    /// A fixed estimate: each character 0.6 of the font size wide, lines 1.2 of it high.
    /// </summary>
    public ISize MeasureText(string text, Font font) => new Size(text.Length * font.Size * 0.6, font.Size * 1.2);

    public void DrawText(IPoint origin, string text, Color color, Font? font = null)
        => Print($"DrawText {P(origin)} \"{text}\" {C(color)}{(font == null ? "" : $" {font.FamilyName} {font.Size} {font.Style} {font.Weight}")}");

    public void DrawImage(IPoint origin, Color[,] pixels)
        => Print($"DrawImage {P(origin)} {pixels.GetLength(0)}x{pixels.GetLength(1)}");

    public void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawEllipse {P(center)} rx={N(radiusX)} ry={N(radiusY)} fill={C(fillColor)} {L(lineColor, lineThickness, lineStyle)}");

    public void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Stroke stroke)
        => Print($"DrawEllipse {P(center)} rx={N(radiusX)} ry={N(radiusY)} fill={C(fillColor)} {S(stroke)}");

    public void DrawLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawLine {P(pointA)} {P(pointB)} {L(color, thickness, lineStyle)}");

    public void DrawLine(IPoint pointA, IPoint pointB, Stroke stroke)
        => Print($"DrawLine {P(pointA)} {P(pointB)} {S(stroke)}");

    public void DrawRay(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawRay {P(pointA)} {P(pointB)} {L(color, thickness, lineStyle)}");

    public void DrawRay(IPoint pointA, IPoint pointB, Stroke stroke)
        => Print($"DrawRay {P(pointA)} {P(pointB)} {S(stroke)}");

    public void DrawExtendedLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawExtendedLine {P(pointA)} {P(pointB)} {L(color, thickness, lineStyle)}");

    public void DrawExtendedLine(IPoint pointA, IPoint pointB, Stroke stroke)
        => Print($"DrawExtendedLine {P(pointA)} {P(pointB)} {S(stroke)}");

    public void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawRectangle {P(pointA)} {N(width)}x{N(height)} fill={C(fillColor)} {L(lineColor, lineThickness, lineStyle)}");

    public void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Stroke stroke)
        => Print($"DrawRectangle {P(pointA)} {N(width)}x{N(height)} fill={C(fillColor)} {S(stroke)}");

    public void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawRectangle {P(pointA)} {P(pointB)} fill={C(fillColor)} {L(lineColor, lineThickness, lineStyle)}");

    public void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Stroke stroke)
        => Print($"DrawRectangle {P(pointA)} {P(pointB)} fill={C(fillColor)} {S(stroke)}");

    public void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid)
        => Print($"DrawPolygon [{string.Join(' ', points.Select(P))}] fill={C(fillColor)} {L(lineColor, lineThickness, lineStyle)}");

    public void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Stroke stroke)
        => Print($"DrawPolygon [{string.Join(' ', points.Select(P))}] fill={C(fillColor)} {S(stroke)}");

    public void DrawArrow(ArrowInfo arrowInfo, Color? fillColor, Stroke stroke)
        => Print($"DrawArrow {P(arrowInfo.Start)} {P(arrowInfo.End)} width={N(arrowInfo.Width)} fill={C(fillColor)} {S(stroke)}");

    private static void Print(string call) => Console.WriteLine($"  draw: {call}");

    private static string N(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    private static string P(IPoint point) => $"({N(point.X)},{N(point.Y)})";
    private static string C(Color? color) => color?.Hex ?? "none";
    private static string L(Color? color, int thickness, LineStyle style) => $"line={C(color)} {thickness}px {style}";
    private static string S(Stroke stroke) => $"stroke={C(stroke.Color)} {stroke.Thickness}px {stroke.LineStyle}{(stroke.IsVisible ? "" : " hidden")}";
}
