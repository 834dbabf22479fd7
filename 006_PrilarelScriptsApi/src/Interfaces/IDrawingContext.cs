/*
 * Drawing surface used during rendering: it reports its size, measures text, and draws text, pixel
 * images, ellipses, lines, rays, extended lines, rectangles, polygons and arrows. Most shapes come
 * in pairs. One form takes a color, a thickness that defaults to 1 and a line style that defaults
 * to Solid. The other form takes a Stroke. Each overload carries its own OverloadName, such as
 * DrawRectangleFromPointsWithStroke.
 */
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Interfaces;

public interface IDrawingContext
{
    ISize RenderSize { get; }
    ISize MeasureText(string text, Font font);
    /// <summary>
    /// The font parameter defaults to null when it is omitted.
    /// </summary>
    void DrawText(IPoint origin, string text, Color color, Font? font = null);
    /// <summary>
    /// Pixels are passed as a rectangular Color[,] array that is placed at origin.
    /// </summary>
    void DrawImage(IPoint origin, Color[,] pixels);

    /// <summary>
    /// Fill and outline colors are nullable, lineColor defaults to null, and the X and Y radii are
    /// given separately.
    /// </summary>
    [Core.OverloadName("DrawEllipse")]
    void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawEllipseWithStroke")]
    void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Stroke stroke);

    [Core.OverloadName("DrawLine")]
    void DrawLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawLineWithStroke")]
    void DrawLine(IPoint pointA, IPoint pointB, Stroke stroke);

    [Core.OverloadName("DrawRay")]
    void DrawRay(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawRayWithStroke")]
    void DrawRay(IPoint pointA, IPoint pointB, Stroke stroke);

    [Core.OverloadName("DrawExtendedLine")]
    void DrawExtendedLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawExtendedLineWithStroke")]
    void DrawExtendedLine(IPoint pointA, IPoint pointB, Stroke stroke);

    /// <summary>
    /// The rectangle is placed by pointA with a width and height; the FromPoints overloads take two
    /// points instead.
    /// </summary>
    [Core.OverloadName("DrawRectangle")]
    void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawRectangleWithStroke")]
    void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Stroke stroke);

    [Core.OverloadName("DrawRectangleFromPoints")]
    void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawRectangleFromPointsWithStroke")]
    void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Stroke stroke);

    [Core.OverloadName("DrawPolygon")]
    void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid);

    [Core.OverloadName("DrawPolygonWithStroke")]
    void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Stroke stroke);

    /// <summary>
    /// Arrows exist only in the Stroke form, and their geometry comes in ArrowInfo.
    /// </summary>
    void DrawArrow(ArrowInfo arrowInfo, Color? fillColor, Stroke stroke);
}
