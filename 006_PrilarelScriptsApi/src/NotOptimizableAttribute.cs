namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Marks an indicator property as not participating in optimization at all.
    /// The property is excluded from optimization discovery and value-space enumeration, so
    /// it keeps its declared default for every optimization run. Use this for genuine,
    /// non-standard math constants that have no meaningful parameter range (example below).
    /// </summary>
    /// <example>
    /// <code>
    /// [NotOptimizable]
    /// public double Phi { get; set; } = 0.61803398875;
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotOptimizableAttribute : Attribute
    {
    }
}
