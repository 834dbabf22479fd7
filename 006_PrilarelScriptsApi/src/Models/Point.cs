/*
 * Mutable 2D point that is also used as a vector. The arithmetic operators and Normalize always
 * return new instances and never change their operands.
 */
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

public class Point : IPoint
{
	public virtual double X { get; set; }
    public virtual double Y { get; set; }

    //For vectors
    public double Magnitude => Math.Sqrt(X * X + Y * Y);
    /// <summary>
    /// Angle in radians from Atan2, within minus pi to pi.
    /// </summary>
    public double Angle => Math.Atan2(Y, X);

    public Point() { }
    public Point(IPoint point) : this(point.X, point.Y) { }
    public Point(double x, double y)
    {
        X = x;
        Y = y;
    }

    //Returns a unit vector (magnitude of 1)
    public Point Normalize()
    {
        double magnitude = Magnitude;
        // A zero-length vector has no direction, so a copy is returned instead of dividing by
        // zero. (3, 4) has magnitude 5 and becomes (0.6, 0.8).
        return magnitude == 0 ? new(this) : new Point(X, Y) / magnitude;
    }

    public static Point operator +(Point p1, Point p2) => new(p1.X + p2.X, p1.Y + p2.Y);
    public static Point operator -(Point p1, Point p2) => new(p1.X - p2.X, p1.Y - p2.Y);
    public static Point operator *(Point p, double multiplier) => new(p.X * multiplier, p.Y * multiplier);
    public static Point operator *(double multiplier, Point p) => new(p.X * multiplier, p.Y * multiplier);
    public static Point operator /(Point p, double divisor) => new(p.X / divisor, p.Y / divisor);
}
