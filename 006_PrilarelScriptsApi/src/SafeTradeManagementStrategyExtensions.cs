/*
 * Guards a trade management strategy's shutdown and entry order hooks. If either throws, the
 * exception is assigned to the strategy's Exception property and the caller continues.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api
{
    internal static class SafeTradeManagementStrategyExtensions
    {
        internal static void OnShutdownSafe(this TradeManagementStrategy tradeManagementStrategy)
            => tradeManagementStrategy.RunSafe(tradeManagementStrategy.OnShutdown);
        /// <summary>
        /// The order is captured in a closure so the parameterless RunSafe can run the call.
        /// </summary>
        internal static void OnEntryOrderSafe(this TradeManagementStrategy tradeManagementStrategy, IOrder order)
            => tradeManagementStrategy.RunSafe(() => tradeManagementStrategy.OnEntryOrder(order));

        private static void RunSafe(this TradeManagementStrategy tradeManagementStrategy, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                tradeManagementStrategy.Exception = ex;
            }
        }
    }
}
