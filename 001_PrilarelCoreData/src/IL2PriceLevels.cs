/*
 * Contract for a set of level-2 price levels. It applies quote updates, reports its L2TickType,
 * and lists levels within a price range, either per price or per market maker.
 */
using System;
using System.Collections.Generic;

namespace Prilarel.Core.Data;

public interface IL2PriceLevels
{
    [Obsolete("This method does nothing and will be removed in the future versions.")]
    Releaser Freeze();
    
    L2PriceLevel ApplyUpdate(L2QuoteUpdate l2QuoteUpdate);

    L2TickType TickType { get; }

    [Obsolete("This method is a wrapper for EnumeratePriceLevels and will be removed in the future versions.")]
    IEnumerable<L2PriceLevel> Enumerate(double minPrice = 0, double maxPrice = double.MaxValue);

    /// <summary>
    /// The defaults take in every price from 0 up to double.MaxValue.
    /// </summary>
    IEnumerable<L2PriceLevel> EnumeratePriceLevels(double minPrice = 0,
                                           double maxPrice = double.MaxValue);

    IEnumerable<L2MarketMakerPriceLevel> EnumerateMarketMakerPriceLevels(double minPrice = 0,
                                double maxPrice = double.MaxValue);
}
