/*
 * Holds one market maker's size at a price. Ordering and equality both compare price, then size,
 * then Mmid, and ignore both timestamps. So two entries that differ only in time are equal.
 */
using System;

namespace Prilarel.Core.Data;

public sealed class L2MarketMakerPriceLevel : IEquatable<L2MarketMakerPriceLevel>,
                                             IComparable<L2MarketMakerPriceLevel>
{
    public required string Mmid { get; init; }
    
    /// <summary>
    /// Set from the clock when the object is created, and never supplied by the caller.
    /// </summary>
    public DateTimeOffset ReceiveTimeUtc { get; } = DateTimeOffset.UtcNow;
        
    public required double Price { get; init; }
        
    public required double Size { get; init; }
        
    public required DateTimeOffset UpdateTimeUtc { get; init; }


    #region IComparable implementation
    
    public int CompareTo(L2MarketMakerPriceLevel? other)
    {
        // Any instance sorts after null.
        if (other == null)
        {
            return 1;
        }

        int compare = Price.CompareTo(other.Price); if (compare != 0) return compare;
        compare = Size.CompareTo(other.Size);       if (compare != 0) return compare;
        
        // Ties on price and size fall back to the culture-sensitive string comparison of Mmid.
        return Mmid.CompareTo(other.Mmid);
    }
    #endregion
    
    #region IEquatable implementation
    
    public bool Equals(L2MarketMakerPriceLevel? other) 
        => other != null && Price.Equals(other.Price) && Size.Equals(other.Size)
            && Mmid.Equals(other.Mmid, StringComparison.Ordinal);

    public override bool Equals(object? obj)
        => Equals(obj as L2MarketMakerPriceLevel);

    public override int GetHashCode()
    {
        // Hashes the same three fields that Equals compares, so equal entries give equal hashes.
        return HashCode.Combine(Price, Size, Mmid);
    }
    #endregion
}
