using System.Diagnostics.CodeAnalysis;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// A record, so two cells with equal values compare equal. Value starts at 0 and DisplayValue
/// starts empty.
/// </summary>
public record WatchlistCellValue
{
    public double Value { get; set; } = 0;
    
    public string DisplayValue { get; set; } = string.Empty;
    
    public Color Background { get; set; }

    public Color Foreground { get; set; }
}

public abstract class OptimizationAlgorithm : Script
{
    /// <summary>
    /// The total number of optimization runs to be queued.
    /// </summary>
    public abstract int MaxOptimizations { get; }
    
    /// <summary>
    /// Retrieves the next batch of unique parameter vectors to evaluate, respecting the given maximum count.
    /// </summary>
    public abstract IEnumerable<OptimizationVector> GetNextVectorsToRun(int maxCount);

    /// <summary>
    /// Receives the completed execution result of a single optimization run (vector).
    /// Use this to update internal state, scores, or probability model distribution.
    /// </summary>
    public virtual void OnVectorProcessed(OptimizationVector vector) { }

    /// <summary>
    /// Both lists are assigned from within this assembly and are null until then.
    /// </summary>
    public IReadOnlyList<OptimizationParameter>? OptimizationParameters { get; internal set; } = null;
    public IReadOnlyList<OptimizationVector> Vectors { get; internal set; } = null;

    protected OptimizationAlgorithm()
    {
        
    }
}

/// <summary>
/// Values and Index are fixed at creation within this assembly.
/// </summary>
public class OptimizationVector
{
    public int Index { get; internal init; }
    
    public IReadOnlyList<object?> Values { get; internal init; } = null!;
    
    /// <summary>
    /// Stays 0 until a run is scored. Check IsProcessed before trusting it.
    /// </summary>
    public double Score { get; internal set; } = 0;

    public bool IsProcessed { get; internal set; } = false;
}
