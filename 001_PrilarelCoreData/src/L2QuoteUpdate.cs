/*
 * Pairs a quote with the action to apply to it, the input that IL2PriceLevels.ApplyUpdate takes.
 */
using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Core.Data;

public sealed record L2QuoteUpdate 
{
    public L2QuoteUpdate()
    {
    }

    /// <summary>
    /// Record with-expressions copy through this constructor, and SetsRequiredMembers lets it
    /// satisfy both required members.
    /// </summary>
    [SetsRequiredMembers]
    private L2QuoteUpdate(L2QuoteUpdate original)
    {
        Quote = original.Quote;
        Action = original.Action;
    }
    
    public required IL2Quote Quote { get; init; }
    public required L2QuoteAction Action { get; init; }

    public void Deconstruct(out IL2Quote l2Quote, out L2QuoteAction l2QuoteAction)
    {
        l2Quote = Quote;
        l2QuoteAction = Action;
    }
    
}
