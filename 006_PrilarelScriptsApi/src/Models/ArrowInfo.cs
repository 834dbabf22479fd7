using System;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Defines the parameters for drawing an arrow on a chart.
/// </summary>
public readonly record struct ArrowInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ArrowInfo"/> struct using the specified start and end points.
    /// </summary>
    /// <remarks>
    /// This constructor calculates the arrow's length and angle based on the provided start and end points.
    /// The <c>HeadLengthRatio</c> and <c>TailWidthRatio</c> properties are set to their default values.
    /// </remarks>
    /// <param name="start">The starting point of the arrow.</param>
    /// <param name="end">The ending point of the arrow.</param>
    /// <param name="width">The width of the arrow.</param>
    public ArrowInfo(IPoint start, IPoint end, double width)
    {
        Width = width;
        Start = new Point(start);
        End = new Point(end);
        // Length and Angle are both taken from the same End minus Start vector, so they stay
        // consistent with the stored points.
        Point diff = End - Start;
        Length = diff.Magnitude;
        Angle = diff.Angle;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ArrowInfo"/> struct with the specified dimensions and orientation.
    /// </summary>
    /// <remarks>
    /// This constructor calculates the starting point of the arrow based on the specified end point, length, and angle.
    /// </remarks>
    /// <param name="length">The total length of the arrow, including both the shaft and the arrowhead. Must be a non-negative value.</param>
    /// <param name="angle">The angle of the arrow in radians, measured from the positive X-axis.</param>
    /// <param name="end">The ending point of the arrow, represented as an <see cref="IPoint"/> instance.</param>
    /// <param name="width">The width of the arrow shaft. Must be a non-negative value.</param>
    public ArrowInfo(double length, double angle, IPoint end, double width)
    {
        Width = width;
        Length = length;
        Angle = angle;
        End = new Point(end);
        // Start is stepped back from End along the angle, so the arrow points at End. For example,
        // End (10,0) with length 4 and angle 0 gives Start (6,0).
        Start = End - new Point(Math.Cos(angle) * length, Math.Sin(angle) * length);
    }

    /// <summary>
    /// Gets the width of the arrow's head, measured in pixels.
    /// </summary>
    public double Width { get; }

    /// <summary>
    /// Gets the total length of the arrow, including the head and tail.
    /// </summary>
    public double Length { get; }

    /// <summary>
    /// Gets the angle of the arrow in radians, relative to the positive x-axis.
    /// </summary>
    public double Angle { get; }

    /// <summary>
    /// Specifies the ratio of the head length to the total length of a shape, typically used in scaling or resizing
    /// operations.
    /// </summary>
    public double HeadLengthRatio { get; init; } = 0.5;

    /// <summary>
    /// Specifies the ratio of the tail width to the total width of the object. Must be a value between 0 and 1,
    /// inclusive.
    /// </summary>
    /// <remarks>
    /// This property can be used to control the proportionate width of the tail in relation to the main body.
    /// Adjusting this ratio allows for customization of the visual appearance or dimensions of the object.
    /// </remarks>
    public double TailWidthRatio { get; init; } = 0.25;

    /// <summary>
    /// Gets the starting position of the entity in 2D Cartesian coordinates.
    /// </summary>
    public Point Start { get; }

    /// <summary>
    /// Gets the end point of the element in 2D Cartesian coordinates.
    /// </summary>
    public Point End { get; }

    /// <summary>
    /// Gets an array of points representing the vertices used to draw the shape.
    /// </summary>
    /// <remarks>
    /// The returned points are in the same order as they should be connected to form the desired shape.
    /// </remarks>
    public Point[] DrawingPoints
    {
        get
        {
            // A zero-length arrow has no direction, so no outline is built and callers get an
            // empty array.
            if (Length == 0)
                return Array.Empty<Point>();

            var direction = (End - Start).Normalize();
            // (-y, x) is the direction turned a quarter turn. It offsets the outline to either
            // side of the arrow's axis.
            var perpendicular = new Point(-direction.Y, direction.X);
            var tailWidth = Width * TailWidthRatio;
            // The head takes HeadLengthRatio of the length, measured back from the tip. With
            // Length 10 and the default 0.5, the junction sits 5 units from End.
            var junction = End - Length * HeadLengthRatio * direction; // point between head and tail

            // The outline runs from the tip to one barb, down one side of the shaft to Start, and
            // back up the other side to the other barb. End is repeated so the polygon closes.
            // With Width 8 and the default tail ratio, the head is 8 wide and the shaft 2.
            return
            [
                End,
                junction + (perpendicular * (Width / 2)),
                junction + (perpendicular * (tailWidth / 2)),
                Start + (perpendicular * (tailWidth / 2)),
                Start - (perpendicular * (tailWidth / 2)),
                junction - (perpendicular * (tailWidth / 2)),
                junction - (perpendicular * (Width / 2)),
                End,
            ];
        }
    }
}
