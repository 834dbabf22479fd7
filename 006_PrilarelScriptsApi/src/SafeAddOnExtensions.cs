/*
 * Wraps calls into add-on code so an exception is stored on the add-on's Exception property
 * instead of reaching the caller. RunSafe guards actions, and GetValueSafe guards reads and
 * returns a fallback on failure.
 */
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Scripts.Api
{
    internal static class SafeAddOnExtensions
    {
        /// <summary>
        /// No fallback is passed, so a throwing CreateMenuItem yields null.
        /// </summary>
        internal static object? CreateMenuItemSafe(this AddOn addOn)
            => addOn.GetValueSafe(a => a.CreateMenuItem());
        internal static void OnShutdownSafe(this AddOn addOn)
            => addOn.RunSafe(addOn.OnShutdown);

        private static void RunSafe(this AddOn addOn, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                addOn.Exception = ex;
            }
        }

        private static TValue? GetValueSafe<TValue>(this AddOn addOn, Func<AddOn, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(addOn);
            }
            catch (Exception ex)
            {
                addOn.Exception = ex;
                return defaultValue;
            }
        }
    }
}
