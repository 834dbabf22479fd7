/*
 * Checks the core market-data value types: how BarId orders and steps, how bars round and scale
 * their prices through a small record that implements IAdjustableBar, how level-2 price levels and
 * quote keys compare, and how L2 tick types map to TickType. Every value is built inline from the
 * shared Time, so the tests share no mutable state.
 */
using Prilarel.Core.Data;

namespace Prilarel.Tests.Core;

public class CoreDataTests
{
	/// <summary>
	/// Record equality covers the five positional values and BarId, so the Assert.Equal checks
	/// below also prove BarId is carried over. The four-argument With keeps Volume and BarId
	/// through a with-expression, while the five-argument one builds a new record and must copy
	/// BarId by hand.
	/// </summary>
	private sealed record TestBar(double Open, double High, double Low, double Close, double Volume) : IAdjustableBar<TestBar>
	{
		public BarId BarId { get; init; }
		public TestBar With(double open, double high, double low, double close) => this with { Open = open, High = high, Low = low, Close = close };
		public TestBar With(double open, double high, double low, double close, double volume) => new(open, high, low, close, volume) { BarId = BarId };
	}

	/// <summary>
	/// A fixed instant with zero offset keeps the comparisons independent of the local time zone.
	/// </summary>
	private static readonly DateTimeOffset Time = new(2024, 1, 2, 3, 4, 5, TimeSpan.Zero);

	[Fact]
	public void BarIdsOrderByTimeThenIndexAndStepAcrossTicks()
	{
		var first = new BarId(Time, 5);
		Assert.True(first < new BarId(Time, 6));
		// One tick later beats even the largest index at the earlier time, so time is compared
		// before index.
		Assert.True(new BarId(Time.AddTicks(1)) > new BarId(Time, long.MaxValue));
		// Stepping back from the one-argument id crosses into the previous tick at index
		// long.MaxValue, and stepping forward from long.MaxValue starts the next tick at 0.
		Assert.Equal(new BarId(Time.AddTicks(-1), long.MaxValue), new BarId(Time).GetPrevious());
		Assert.Equal(new BarId(Time.AddTicks(1), 0), new BarId(Time, long.MaxValue).GetNext());
		Assert.Equal(first, first.GetNext().GetPrevious());
		// The ends saturate: stepping past MinId or MaxId gives the same id back rather than
		// wrapping or throwing.
		Assert.Equal(BarId.MinId, BarId.MinId.GetPrevious());
		Assert.Equal(BarId.MaxId, BarId.MaxId.GetNext());
	}

	[Fact]
	public void BarsRoundPricesOnlyAndScalePricesAndVolume()
	{
		var bar = new TestBar(2.5, 3.456, 1.234, 2.0051, 7.77) { BarId = new BarId(Time) };
		// At 0 digits, 2.5 becomes 2, so midpoints round to even, and the volume 7.77 stays
		// untouched.
		Assert.Equal(new TestBar(2, 3, 1, 2, 7.77) { BarId = bar.BarId }, bar.Round(0));
		Assert.Equal(new TestBar(2.5, 3.46, 1.23, 2.01, 7.77) { BarId = bar.BarId }, bar.Round(2));

		// The first factor scales the prices and the second scales volume: 12345 × 0.01 = 123.45
		// and 10 × 2 = 20.
		var scaled = new TestBar(12345, 200, 100, 150, 10).Multiply(0.01, 2);
		Assert.Equal((123.45, 2.0, 1.0, 1.5, 20.0), (scaled.Open, scaled.High, scaled.Low, scaled.Close, scaled.Volume));
		// With no arguments Multiply must give back an equal bar, so its defaults leave every
		// value as it is.
		Assert.Equal(bar, bar.Multiply());
		Assert.Equal(bar.BarId, bar.GetBarId());
		Assert.Throws<ArgumentNullException>(() => ((IBar)null!).GetBarId());
	}

	[Fact]
	public void L2LevelsAndQuoteKeysOrderByPrice()
	{
		var low = new L2PriceLevel { Price = 1, Size = 10 };
		var sameLow = new L2PriceLevel { Price = 1, Size = 99 };
		// Equality and hash use Price only: sizes 10 and 99 at price 1 still match.
		Assert.Equal(low, sameLow);
		Assert.Equal(low.GetHashCode(), sameLow.GetHashCode());
		Assert.True(low.CompareTo(new L2PriceLevel { Price = 2 }) < 0);
		// Any level compares greater than null.
		Assert.Equal(1, low.CompareTo(null));
		Assert.False(low.Equals(null));

		var mm = new L2MarketMakerPriceLevel { Mmid = "A", Price = 1, Size = 2, UpdateTimeUtc = Time };
		// The update time takes no part in equality.
		Assert.Equal(mm, new L2MarketMakerPriceLevel { Mmid = "A", Price = 1, Size = 2, UpdateTimeUtc = Time.AddDays(1) });
		// Ties at the same price are broken by Mmid and then by Size.
		Assert.True(mm.CompareTo(new L2MarketMakerPriceLevel { Mmid = "B", Price = 1, Size = 2, UpdateTimeUtc = Time }) < 0);
		Assert.True(mm.CompareTo(new L2MarketMakerPriceLevel { Mmid = "A", Price = 1, Size = 3, UpdateTimeUtc = Time }) < 0);
		Assert.Equal(1, mm.CompareTo(null));

		var bid = new L2QuoteKey { Mmid = "A", Price = 5, TickType = L2TickType.Bid };
		var ask = bid with { TickType = L2TickType.Ask };
		// CompareTo ignores TickType but Equals does not, so a sorted collection would see bid and
		// ask as one key while a hash set keeps both.
		Assert.Equal(0, bid.CompareTo(ask));
		Assert.NotEqual(bid, ask);
		Assert.True(bid.CompareTo(bid with { Price = 6 }) < 0);
	}

	[Theory]
	[InlineData(L2TickType.Bid, TickType.Bid)]
	[InlineData(L2TickType.Ask, TickType.Ask)]
	public void L2TickTypesMapToTickTypes(L2TickType l2, TickType expected)
		=> Assert.Equal(expected, EnumExtensions.ToTickType(l2));

	[Fact]
	public void UnknownL2TickTypeThrows()
		=> Assert.Throws<InvalidCastException>(() => EnumExtensions.ToTickType((L2TickType)42));
}
