/*
 * Guards each call into drawing code: reading the point count, placing a point, and the creation
 * and render hooks. A thrown exception is assigned to the drawing's Exception property and the
 * call returns; reads give a fallback value instead.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    internal static class SafeDrawingExtensions
    {
        extension(Drawing drawing)
        {
            // A throwing PointsCount reads as 0, so the caller sees a drawing with no points.
            public int SafePointsCount
                => drawing.GetValueSafe(a => a.PointsCount, 0);
        }

        /// <summary>
        /// The coordinates and index are captured in a closure so the shared parameterless RunSafe
        /// can run the call.
        /// </summary>
        internal static void SetPointSafe(this Drawing drawing, IComparable xDataValue, IComparable yDataValue, int index)
            => drawing.RunSafe(() => drawing.SetPoint(xDataValue, yDataValue, index));
        internal static void OnCreatedSafe(this Drawing drawing)
            => drawing.RunSafe(drawing.OnCreated);
        internal static void OnRenderSafe(this Drawing drawing, IDrawingContext drawingContext)
            => drawing.RunSafe(() => drawing.OnRender(drawingContext));
        internal static void OnRenderWithDownloadWarningSafe(this Drawing drawing, IDrawingContext drawingContext)
            => drawing.RunSafe(() => drawing.OnRenderWithDownloadWarning(drawingContext));

        private static void RunSafe(this Drawing drawing, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                drawing.Exception = ex;
            }
        }

        /// <summary>
        /// With no fallback given, a failed read returns default(TValue), which is null for
        /// reference types.
        /// </summary>
        private static TValue? GetValueSafe<TValue>(this Drawing drawing, Func<Drawing, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(drawing);
            }
            catch (Exception ex)
            {
                drawing.Exception = ex;
                return defaultValue;
            }
        }
    }
}
