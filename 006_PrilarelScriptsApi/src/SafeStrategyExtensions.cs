/*
 * Guards a strategy's render and shutdown hooks. If either throws, the exception is assigned to
 * the strategy's Exception property and the call returns normally.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    internal static class SafeStrategyExtensions
    {
        internal static void OnRenderSafe(this Strategy strategy, IDrawingContext drawingContext)
            => strategy.RunSafe(() => strategy.OnRender(drawingContext));
        internal static void OnShutdownSafe(this Strategy strategy)
            => strategy.RunSafe(strategy.OnShutdown);

        private static void RunSafe(this Strategy strategy, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                strategy.Exception = ex;
            }
        }
    }
}
