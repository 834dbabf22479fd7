/*
 * Exercises general helpers of the core library: the SortedTree set, releasers that act on
 * dispose, PutCallInfo's side indexer, enumerable and type extensions, NullableBool conversion,
 * flag splitting, and rounding to multiples. Each test builds what it needs and shares nothing
 * with the others.
 */
using Prilarel.Core;
using Prilarel.Core.Enums;
using Prilarel.Core.Extensions;
using Prilarel.Core.Models.Options;

namespace Prilarel.Tests.Core;

public class CoreTests
{
	[Fact]
	public void SortedTreeKeepsSortedSetOfItems()
	{
		// The reversed comparer sorts descending, and the second 3 is dropped because the tree
		// holds a set.
		var tree = new SortedTree<int>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
		foreach (var item in new[] { 3, 1, 2, 3 })
			tree.Add(item);

		Assert.Equal(new[] { 3, 2, 1 }, tree);
		// Both IndexOf and the indexer take an item and return its position: 2 sits at index 1 in
		// [3, 2, 1].
		Assert.Equal(1, tree.IndexOf(2));
		Assert.Equal(1, tree[2]);
		Assert.True(tree.Remove(3));
		Assert.False(tree.Contains(3));
		tree.Clear();
		Assert.Empty(tree);
	}

	[Fact]
	public async Task ReleasersRunTheirActionOnDispose()
	{
		var capturer = new Capturer();
		var first = capturer.Capture();
		var second = capturer.Capture();
		first.Dispose();
		// A second Dispose on the same releaser must not release again, so the capture stays held
		// until the other releaser is disposed.
		first.Dispose();
		Assert.True(capturer.IsCaptured);
		second.Dispose();
		Assert.False(capturer.IsCaptured);

		var released = 0;
		var asyncReleaser = new AsyncReleaser(() => { released++; return Task.CompletedTask; });
		await asyncReleaser.DisposeAsync();
		await asyncReleaser.DisposeAsync();
		// The action runs once even though DisposeAsync is called twice.
		Assert.Equal(1, released);
	}

	[Fact]
	public void PutCallInfoSelectsSideAndStartsUnsupplied()
	{
		var info = new PutCallInfo();
		info[PutOrCall.Call].Volume = 5;
		Assert.Equal(5, info.Call.Volume);
		// Volume starts at 0, but open interest starts as NaN, which marks it as not yet supplied.
		Assert.Equal(0, info[PutOrCall.Put].Volume);
		Assert.True(double.IsNaN(info.Put.OpenInterest));
	}

	[Fact]
	public void EnumerableHelpers()
	{
		Assert.Equal((1, 9), new[] { 4, 9, 1 }.GetHighLowRange());
		Assert.Equal((1.0, 8.0), new[] { (low: 2.0, high: 5.0), (low: 1.0, high: 8.0) }.GetHighLowRange(b => b.low, b => b.high));
		// An empty sequence gives the default of 0, while a fallback of 1 is ignored when items
		// exist.
		Assert.Equal(0, Array.Empty<double>().MinOrDefault(x => x));
		Assert.Equal(7, new[] { 7.0, 2.0 }.MaxOrDefault(x => x, 1));
		Assert.Equal("1,2", new[] { 1, 2 }.StringJoin(','));

		var subset = Enumerable.Range(0, 10).RandomSubset(4).ToArray();
		Assert.Equal(4, subset.Distinct().Count());
		Assert.Equal(Enumerable.Range(0, 10), Enumerable.Range(0, 10).RandomSubset().Order());
		// ToArray forces enumeration, so a request for more items than exist throws even if the
		// subset is produced lazily.
		Assert.Throws<ArgumentOutOfRangeException>(() => new[] { 1 }.RandomSubset(2).ToArray());
	}

	private class Annotated { [Obsolete] public int Value { get; set; } public int Other { get; set; } }

	[Fact]
	public void TypeHelpers()
	{
		Assert.True(typeof(PutOrCall).IsNumericType());
		Assert.False(typeof(char).IsNumericType());
		// An enum counts as numeric here, but char and Nullable<int> do not.
		Assert.False(typeof(int?).IsNumericType());
		Assert.True(2.5m.IsNumericType());
		Assert.Equal(["Value"], typeof(Annotated).GetPropertyAttributeLookup<ObsoleteAttribute>(false).Keys.Select(p => p.Name));
	}

	[Fact]
	public void NullableBoolConvertsBothWaysAndRejectsOtherValues()
	{
		Assert.Null(default(NullableBool).ToNullable());
		foreach (var value in new bool?[] { true, false, null })
			Assert.Equal(value, EnumExtensions.FromNullable(value).ToNullable());
		// An undefined value such as 7 throws rather than mapping to null.
		Assert.Throws<NotSupportedException>(() => ((NullableBool)7).ToNullable());
	}

	/// <summary>
	/// AB is a combined member and None is zero, so GetFlags must skip both and yield only
	/// single-bit members.
	/// </summary>
	[Flags] private enum Flags { None = 0, A = 1, B = 2, AB = 3, C = 4 }

	[Fact]
	public void GetFlagsYieldsSingleBitMembersSet()
		=> Assert.Equal([Flags.A, Flags.C], (Flags.A | Flags.C).GetFlags());

	/// <summary>
	/// A worked row: 7.4 with multiple 5 gives 7.4 / 5 = 1.48, which rounds to 1, so nearest is 5.
	/// A multiple of 0 returns the value unchanged, and for -8 the floor is -10 and the ceiling is
	/// -5.
	/// </summary>
	[Theory]
	[InlineData(7.5, 5, 10, 5, 10)]
	[InlineData(7.4, 5, 5, 5, 10)]
	[InlineData(10, 5, 10, 10, 10)]
	[InlineData(3, 0, 3, 3, 3)]
	[InlineData(-8, 5, -10, -10, -5)]
	public void RoundsToMultiples(double value, double multiple, double nearest, double floor, double ceiling)
	{
		// Nine decimal places absorb floating-point error from the division and multiplication.
		Assert.Equal(nearest, value.RoundToNearestMultiple(multiple), 9);
		Assert.Equal(floor, value.FloorToNearestMultiple(multiple), 9);
		Assert.Equal(ceiling, value.CielToNearestMultiple(multiple), 9);
	}
}
