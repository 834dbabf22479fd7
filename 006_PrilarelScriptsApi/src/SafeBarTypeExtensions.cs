/*
 * Shields callers from exceptions thrown by bar type code. Each failure is assigned to the bar
 * type's Exception property and the call returns normally, with a fallback value where a result is
 * expected.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api
{
    internal static class SafeBarTypeExtensions
    {
        extension(BarType barType)
        {
            // An empty string stands in when the display string getter throws, which is what lets
            // the null-forgiving operator be used here.
            public string SafeInputParameterDisplayString
                => barType.GetValueSafe(a => a.InputParameterDisplayString, string.Empty)!;
        }

        /// <summary>
        /// The bar is captured in a closure so the parameterless RunSafe can run the call.
        /// </summary>
        internal static void OnDataPointSafe(this BarType barType, Bar bar)
            => barType.RunSafe(() => barType.OnDataPoint(bar));

        private static void RunSafe(this BarType barType, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                barType.Exception = ex;
            }
        }

        private static TValue? GetValueSafe<TValue>(this BarType barType, Func<BarType, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(barType);
            }
            catch (Exception ex)
            {
                barType.Exception = ex;
                return defaultValue;
            }
        }
    }
}
