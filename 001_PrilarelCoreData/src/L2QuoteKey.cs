/*
 * Keys a quote by market maker, price and side. Ordering uses price only, while equality uses all
 * three.
 */
using System;

namespace Prilarel.Core.Data;

public readonly record struct L2QuoteKey : IComparable<L2QuoteKey>
{
    public string Mmid { get; init; }

    public double Price { get; init; }

    public L2TickType TickType { get; init; }

    public int CompareTo(L2QuoteKey other)
    {
        return Price.CompareTo(other.Price);
    }
}
