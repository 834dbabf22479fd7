/*
 * Guards calls into script code for aliases, parameter building, initialization, teardown and the
 * toolbar menu item. A thrown exception is assigned to the script's Exception property; actions
 * return normally and reads return a fallback.
 */
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Scripts.Api
{
    internal static class SafeScriptExtensions
    {
        extension(Script script)
        {
            // An empty array stands in when ProductCodeAliases throws.
            internal string[] SafeProductCodeAliases
                => script.GetValueSafe(a => a.ProductCodeAliases, [])!;
        }

        /// <summary>
        /// On failure the script's current Parameters are returned, so the caller keeps the
        /// existing set.
        /// </summary>
        internal static Parameters GetParametersSafe(this Script script)
            => script.GetValueSafe(a => a.GetParameters(), script.Parameters)!;
        /// <summary>
        /// On failure the passed-in parameters are returned unchanged.
        /// </summary>
        internal static Parameters GetParametersSafe(this Script script, Parameters parameters)
            => script.GetValueSafe(a => a.GetParameters(parameters), parameters)!;
        /// <summary>
        /// On failure parameterValues are not applied and the script's current Parameters are
        /// returned instead.
        /// </summary>
        internal static Parameters GetOptimizationParametersSafe(this Script script, OptimizationParameters parameterValues)
            => script.GetValueSafe(a => a.GetOptimizationParameters(parameterValues), script.Parameters)!;
        /// <summary>
        /// On failure the given parameters come back as they were, without the optimization values.
        /// </summary>
        internal static Parameters GetOptimizationParametersSafe(this Script script, Parameters parameters, OptimizationParameters parameterValues)
            => script.GetValueSafe(a => a.GetOptimizationParameters(parameters, parameterValues), parameters)!;
        internal static void InitializeSafe(this Script script)
            => script.RunSafe(script.Initialize);
        internal static void OnDestroySafe(this Script script)
            => script.RunSafe(script.OnDestroy);
        /// <summary>
        /// No fallback is passed, so a throwing CreateChartToolbarMenuItem yields null.
        /// </summary>
        internal static object? CreateChartToolbarMenuItemSafe(this Script script)
            => script.GetValueSafe(a => a.CreateChartToolbarMenuItem());

        private static void RunSafe(this Script script, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                script.Exception = ex;
            }
        }

        private static TValue? GetValueSafe<TValue>(this Script script, Func<Script, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(script);
            }
            catch (Exception ex)
            {
                script.Exception = ex;
                return defaultValue;
            }
        }
    }
}
