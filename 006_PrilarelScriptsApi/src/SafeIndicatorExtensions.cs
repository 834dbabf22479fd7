/*
 * Guards calls into indicator code: calculation over all bars, up to a bar or for one bar,
 * rendering, watchlist cell setup and reading the display name and y range. Exceptions are
 * assigned to the indicator's Exception property and the call returns, with a fallback value for
 * reads.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    internal static class SafeIndicatorExtensions
    {
        extension(Indicator indicator)
        {
            public string SafeDisplayName
                => indicator.GetValueSafe(a => a.DisplayName, string.Empty)!;
        }

        internal static void CalculateSafe(this Indicator indicator)
            => indicator.RunSafe(indicator.Calculate);
        /// <summary>
        /// The Series indexer calls this on every read from a series owned by an indicator, so a
        /// failing calculation is recorded and the read still returns the stored or default value.
        /// </summary>
        internal static void CalculateUntillSafe(this Indicator indicator, int lastBarIndex)
            => indicator.RunSafe(() => indicator.CalculateUntill(lastBarIndex));
        internal static void ConfigureWatchlistCellSafe(this Indicator indicator, WatchlistCellValue cellValue)
            => indicator.RunSafe(() => indicator.ConfigureWatchlistCell(cellValue));
        /// <summary>
        /// This overload calculates one bar, while the one above with no index runs Calculate over
        /// the whole indicator.
        /// </summary>
        internal static void CalculateSafe(this Indicator indicator, int barIndex)
            => indicator.RunSafe(() => indicator.Calculate(barIndex));
        internal static void OnRenderSafe(this Indicator indicator, IDrawingContext drawingContext)
            => indicator.RunSafe(() => indicator.OnRender(drawingContext));
        /// <summary>
        /// Both bounds become NaN when GetYRange throws, a pair that compares false with every
        /// number.
        /// </summary>
        internal static (double min, double max) GetYRangeSafe(this Indicator indicator)
            => indicator.GetValueSafe(a => a.GetYRange(), (min: double.NaN, max: double.NaN));

        private static void RunSafe(this Indicator indicator, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                indicator.Exception = ex;
            }
        }

        private static TValue? GetValueSafe<TValue>(this Indicator indicator, Func<Indicator, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(indicator);
            }
            catch (Exception ex)
            {
                indicator.Exception = ex;
                return defaultValue;
            }
        }
    }
}
