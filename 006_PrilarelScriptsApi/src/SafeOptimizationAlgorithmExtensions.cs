/*
 * Guards calls into an optimization algorithm: reading its run limit, asking for the next vectors
 * and reporting a processed vector. Failures are assigned to the algorithm's Exception property,
 * and reads return a fallback rather than throwing.
 */
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Scripts.Api
{
    internal static class SafeOptimizationAlgorithmExtensions
    {
        extension(OptimizationAlgorithm optimizationAlgorithm)
        {
            // A throwing MaxOptimizations reads as 0.
            public int SafeMaxOptimizations
                => optimizationAlgorithm.GetValueSafe(a => a.MaxOptimizations, 0);
        }

        /// <summary>
        /// Only the call itself is guarded and an empty sequence is the fallback; if the method
        /// returns a deferred sequence, its items are produced later, outside the try.
        /// </summary>
        internal static IEnumerable<OptimizationVector> GetNextVectorsToRunSafe(this OptimizationAlgorithm optimizationAlgorithm, int maxCount)
            => optimizationAlgorithm.GetValueSafe(a => a.GetNextVectorsToRun(maxCount), [])!;
        /// <summary>
        /// The vector is captured in a closure for the parameterless RunSafe.
        /// </summary>
        internal static void OnVectorProcessedSafe(this OptimizationAlgorithm optimizationAlgorithm, OptimizationVector vector)
            => optimizationAlgorithm.RunSafe(() => optimizationAlgorithm.OnVectorProcessed(vector));

        private static void RunSafe(this OptimizationAlgorithm optimizationAlgorithm, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                optimizationAlgorithm.Exception = ex;
            }
        }

        private static TValue? GetValueSafe<TValue>(this OptimizationAlgorithm optimizationAlgorithm, Func<OptimizationAlgorithm, TValue?> selector, TValue? defaultValue = default)
        {
            try
            {
                return selector(optimizationAlgorithm);
            }
            catch (Exception ex)
            {
                optimizationAlgorithm.Exception = ex;
                return defaultValue;
            }
        }
    }
}
