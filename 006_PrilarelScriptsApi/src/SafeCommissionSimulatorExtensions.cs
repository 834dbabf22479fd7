/*
 * Runs a commission simulator's Calculate under a guard. If it throws, the exception is assigned
 * to the simulator's Exception property and a commission of 0 is returned, so that fill is charged
 * nothing.
 */
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api
{
    internal static class SafeCommissionSimulatorExtensions
    {
        /// <summary>
        /// All fill arguments are captured in the lambda and passed through unchanged.
        /// </summary>
        internal static double CalculateSafe(this CommissionSimulator commissionSimulator, Symbol symbolInfo, double fillQuantity, double fillPrice, bool isFirstFill)
            => commissionSimulator.GetValueSafe(a => a.Calculate(symbolInfo, fillQuantity, fillPrice, isFirstFill), 0);

        private static TValue? GetValueSafe<TValue>(this CommissionSimulator commissionSimulator, Func<CommissionSimulator, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(commissionSimulator);
            }
            catch (Exception ex)
            {
                commissionSimulator.Exception = ex;
                return defaultValue;
            }
        }
    }
}
