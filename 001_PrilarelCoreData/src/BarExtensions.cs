/*
 * Helpers that read a bar's id and build adjusted copies through the bar's own With method, either
 * rounding the four prices or scaling the prices and the volume.
 */
using System;

namespace Prilarel.Core.Data
{
    public static class BarExtensions
    {
        public static BarId GetBarId(this IBar bar)
        {
            ArgumentNullException.ThrowIfNull(bar);
            return bar.BarId;
        }
        
        /// <summary>
        /// Math.Round with a decimals count rounds midpoints to the nearest even digit by default,
        /// so a half step does not always round up.
        /// </summary>
        public static TBar Round<TBar>(this TBar bar, int decimals) 
                    where TBar : class, IAdjustableBar<TBar>
        {
            return bar.With(
                Math.Round(bar.Open, decimals),
                Math.Round(bar.High, decimals),
                Math.Round(bar.Low, decimals),
                Math.Round(bar.Close, decimals));
        }

        /// <summary>
        /// Both multipliers default to 1, so passing only priceMultiplier 2 turns an open of 10.5
        /// into 21 and leaves the volume factor at 1.
        /// </summary>
        public static TBar Multiply<TBar>(
                    this TBar bar,
                    double priceMultiplier = 1,
                    double volumeMultiplier = 1)
                    where TBar : class, IAdjustableBar<TBar>
        {
            return bar.With(priceMultiplier * bar.Open,
                priceMultiplier * bar.High,
                priceMultiplier * bar.Low,
                priceMultiplier * bar.Close,
                volumeMultiplier * bar.Volume);
        }
    }
}
