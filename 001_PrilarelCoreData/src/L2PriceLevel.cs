/*
 * Holds the total size at one price. Comparison, equality and hashing use only Price, so levels at
 * the same price count as equal even when their size or time differ.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Core.Data
{
    public sealed class L2PriceLevel : IEquatable<L2PriceLevel>, IComparable<L2PriceLevel>
    {
        /// <summary>
        /// Price is required, so this constructor still needs Price set in an object initializer.
        /// </summary>
        public L2PriceLevel()
        {
        }
        
        [Obsolete("This ctor will be removed in the future versions.", false)]
        [SetsRequiredMembers]
        public L2PriceLevel(double price)
        {
            Price = price;
        }
        
        public double Size { get; init; }
        public required double Price { get; init; }
        public DateTimeOffset UpdateTimeUtc { get; init; }

        #region IComparable implementation

        public int CompareTo(L2PriceLevel? other)
        {
            // A null other becomes a null argument, and a double compares greater than null, so
            // any level sorts after null.
            return Price.CompareTo(other?.Price);
        }
        #endregion
        
        #region IEquatable implementation
        
        public bool Equals(L2PriceLevel? other)
        {
            // A null other gives a null argument, so the result is false.
            return Price.Equals(other?.Price);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as L2PriceLevel);
        }

        public override int GetHashCode()
        {
            return Price.GetHashCode();
        }
        #endregion
    }
}
