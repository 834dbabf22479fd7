/*
 * Checks the shared model helpers by their outputs on small fixed inputs, from bar-type rules and
 * number formatting to the keyed async queue, the re-entrant lock, zip, collection and date
 * helpers, and starting a Python process. Each test stands alone. The per-test temporary folder
 * inherited from TempFolder is used only by the zip test and the missing-executable test. The
 * Python runner tests start a real python3 process, so one must be available to start.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using Prilarel.Model.Shared;
using Prilarel.Model.Shared.Caching;
using ScriptSource = Prilarel.Scripts.Api.Models.BarPeriod.SourceType;

namespace Prilarel.Tests.ModelShared;

public class UtilityTests : TempFolder
{
	/// <summary>
	/// Each row asks whether a bar type can be built from a data source; for example, week bars
	/// come from day data but minute bars do not, and level 2 bars need level 2 data, not trades.
	/// </summary>
	[Theory]
	[InlineData(BarType.Minute, BarSourceType.Minute, true)]
	[InlineData(BarType.Minute, BarSourceType.Day, false)]
	[InlineData(BarType.Week, BarSourceType.Day, true)]
	[InlineData(BarType.Second, BarSourceType.Minute, false)]
	[InlineData(BarType.Renko, BarSourceType.Trade, true)]
	[InlineData(BarType.Level2, BarSourceType.Trade, false)]
	[InlineData(BarType.Level2, BarSourceType.Level2, true)]
	[InlineData(BarType.Tick, BarSourceType.Bid, false)]
	public void BarType_MatchesTheSourcesThatCanBuildIt(BarType barType, BarSourceType source, bool match)
	{
		Assert.Equal(match, barType.IsBarSourceMatch(source));
	}

	/// <summary>
	/// The rows pin the text for packed point-and-figure and Kagi sizes; the two point-and-figure
	/// rows show that a negative size prints the same digits with a % suffix, and plain types such
	/// as Tick print the number itself.
	/// </summary>
	[Theory]
	[InlineData(BarType.PointAndFigureClose, 1002003, "1x2")]
	[InlineData(BarType.PointAndFigureHighLow, -1002003, "1x2%")]
	[InlineData(BarType.Kagi, 150002000, "150x2x0")]
	[InlineData(BarType.Tick, 10, "10")]
	public void BarType_FormatsPackedSizes(BarType barType, double size, string text)
	{
		Assert.Equal(text, barType.FormatBarSize(size));
	}

	[Fact]
	public void BarType_RequestTypesAndChartStyles()
	{
		Assert.Equal([RawDataRequestType.Minute, RawDataRequestType.Day], new[] { ScriptSource.Minute, ScriptSource.Day }.Select(source => source.GetRequestType()));
		// Level 2 data is requested as Tick data.
		Assert.Equal(RawDataRequestType.Tick, BarSourceType.Level2.GetRequestType());
		// Minute bars built from day data get a default size of 0, and from minute data a size of
		// 1.
		Assert.Equal((0, 1), (BarType.Minute.DefaultBarSize(BarSourceType.Day), BarType.Minute.DefaultBarSize(BarSourceType.Minute)));
		Assert.Equal((true, false, true), (BarType.Kagi.IsBarTypeChartTypeMatch(ChartType.Kagi), BarType.Volume.IsBarTypeChartTypeMatch(ChartType.VolumeHistogram), BarType.Custom.IsBarTypeChartTypeMatch(ChartType.PointAndFigure)));
		// Each of these bar types must accept the chart type it reports as its default.
		Assert.All([BarType.Kagi, BarType.PointAndFigureClose, BarType.PointAndFigureHighLow], barType => Assert.True(barType.IsBarTypeChartTypeMatch(barType.DefaultChartType())));
	}

	/// <summary>
	/// Decimal places follow the tick size: 0.25 gives 2, 0.0025 gives 4, and 1e-5, which prints in
	/// exponent form, still gives 5.
	/// </summary>
	[Theory]
	[InlineData(0.25, 2)]
	[InlineData(1, 0)]
	[InlineData(0.0025, 4)]
	[InlineData(1e-5, 5)]
	public void TickSize_CountsDecimals(double tickSize, int decimals)
	{
		Assert.Equal(decimals, UtilityTickSize.GetDecimalPlaces(tickSize));
	}

	/// <summary>
	/// A negative tick size is a format error, not zero decimals.
	/// </summary>
	[Fact]
	public void TickSize_RejectsANegativeSize() => Assert.Throws<FormatException>(() => UtilityTickSize.GetDecimalPlaces(-0.25));

	[Fact]
	public void Formatting_NumbersAndCurrencies()
	{
		// The expected texts use a comma group separator and a point decimal mark, so the culture
		// is fixed before formatting.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

		// Without a decimals argument the amount keeps four places, so 1234.56789 rounds to
		// 1234.5679; CNY gets ¥, an unknown code the generic ¤, and NaN prints N/A after the
		// symbol.
		Assert.Equal("$1,234.5679", UtilityStringFormat.Currency(1234.56789, "USD"));
		Assert.Equal("¥1,234.50", UtilityStringFormat.Currency(1234.5, "CNY", 2));
		Assert.Equal("¤5", UtilityStringFormat.Currency(5, "XYZ", 0));
		Assert.Equal("€N/A", UtilityStringFormat.Currency(double.NaN, "EUR"));
		Assert.Equal("$1.2K", UtilityStringFormat.KCurrency(1234, "USD"));
		// 1234567 becomes 1.235M with three decimals, while double.MaxValue prints as +∞ instead
		// of a scaled number.
		Assert.Equal(("1.235M", "+∞"), (UtilityStringFormat.KNumber(1234567), UtilityStringFormat.KNumber(double.MaxValue)));
		Assert.Equal(("12,345.678", "999.5"), (UtilityStringFormat.Number(12345.678), UtilityStringFormat.Number(999.5)));
		// Percent takes a value already in percent, so 12.5 prints as 12.50%; the Time text for
		// 90000 fits milliseconds read as 1.5 minutes.
		Assert.Equal(("12.50%", "12.3K", "1.5 / m"), (UtilityStringFormat.Percent(12.5), UtilityStringFormat.DecimalKNumber(12345, 1), UtilityStringFormat.Time(90000)));
	}

	[Fact]
	public async Task OperationQueue_SharesOneRunPerKey_AndEndsFailedClearedOrTimedOutRuns()
	{
		var runs = 0;
		// Keys are p % 10 and at most two runs share the slots; a result comes only from the
		// completion source, which the operation sets for p below 5, while 3 throws and 5 to 9
		// never set it.
		var queue = new AsyncOperationQueue<int, int, string>(TimeSpan.FromSeconds(5), 2, p => p % 10, async (p, completion) =>
		{
			Interlocked.Increment(ref runs);
			await Task.Delay(50);
			if (p == 3) throw new InvalidOperationException("bad");
			if (p < 5) completion.TrySetResult($"r{p}");
		});

		// 1 and 11 share key 1, so both awaits get the result of one run, which the count of 1
		// confirms.
		Assert.Equal(["r1", "r1"], await Task.WhenAll(queue.Await(1), queue.Await(11)));
		Assert.Equal(1, runs);
		await Assert.ThrowsAsync<InvalidOperationException>(() => queue.Await(3));

		// Two take both slots; the third, cleared while it waits for one, never starts.
		Task<string>[] waiting = [queue.Await(7), queue.Await(8), queue.Await(9)];
		// Clearing cancels all three awaits; the run count going from 2 to 4 shows that only 7 and
		// 8 started.
		queue.ClearQueue();
		foreach (var task in waiting)
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task);
		Assert.Equal(4, runs);

		// Key 6 never completes on its own, so its result can only come from SetResult.
		var external = queue.Await(6);
		queue.SetResult(6, "set");
		Assert.Equal("set", await external);

		var cleared = queue.Await(7);
		queue.ClearQueue();
		await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cleared);

		var timedOut = queue.Await(8);
		// A zero timeout makes the await for key 8 fail with TimeoutException instead of waiting
		// for a result that never comes.
		queue.ResetTimeout(8, TimeSpan.Zero);
		await Assert.ThrowsAsync<TimeoutException>(() => timedOut);
	}

	[Fact]
	public async Task AsyncLock_LetsItsHolderReenter_AndKeepsOthersOut()
	{
		var asyncLock = new AsyncLock();
		Task other;

		await using (await asyncLock.Lock())
		{
			// Task.Run carries the current execution context into its task, so the lock treats
			// this task as the holder and lets it enter again; it must finish well within the
			// five-second delay.
			var reentry = Task.Run(async () => { await using (await asyncLock.Lock()) { } });
			Assert.Same(reentry, await Task.WhenAny(reentry, Task.Delay(5000)));

			// Without the holder's flow the caller is somebody else.
			using (ExecutionContext.SuppressFlow())
				other = Task.Run(async () => { await using (await asyncLock.Lock()) { } });
			// The unflowed task counts as another caller, so after 200 ms it is still waiting for
			// the lock.
			await Task.Delay(200);
			Assert.False(other.IsCompleted);
		}

		// Leaving the outer using releases the lock; the waiting task then gets it and must finish
		// within five seconds.
		await other.WaitAsync(TimeSpan.FromSeconds(5));
	}

	[Fact]
	public void Zip_WritesEntriesAndExtractsThemIntoNestedFolders()
	{
		Directory.CreateDirectory(PathOf("src", "sub"));
		File.WriteAllText(PathOf("src", "a.py"), "a");
		File.WriteAllText(PathOf("src", "sub", "b.py"), "b");
		File.WriteAllText(PathOf("src", "sub", "c.txt"), "c");

		using (var zip = ZipFile.Open(PathOf("p.zip"), ZipArchiveMode.Create))
		{
			zip.CreateEntryFromByteArray([1, 2, 3], "raw.bin");
			// Only .py files are searched, under the prefix pkg with subfolders kept; the filter
			// drops a.py, which leaves pkg/sub/b.py.
			zip.CreateEntriesFromEnumeratedFiles("*.py", PathOf("src"), "pkg", SearchOption.AllDirectories, file => !file.EndsWith("a.py"));
			// The directory entry takes every file of sub, whatever its extension, under flat and
			// without the src path.
			zip.CreateEntryFromDirectory(PathOf("src", "sub"), "flat");
		}
		using (var zip = ZipFile.OpenRead(PathOf("p.zip")))
		{
			Assert.Equal(["flat/b.py", "flat/c.txt", "pkg/sub/b.py", "raw.bin"], zip.Entries.Select(entry => entry.FullName).Order());
			// Extracting each entry into out recreates its folders, so pkg/sub/b.py lands in a
			// nested directory.
			foreach (var entry in zip.Entries)
				entry.ExtractToDirectory(PathOf("out"));
		}

		Assert.Equal([1, 2, 3], File.ReadAllBytes(PathOf("out", "raw.bin")));
		Assert.Equal("b", File.ReadAllText(PathOf("out", "pkg", "sub", "b.py")));
	}

	[Fact]
	public void CollectionAndLinqHelpers()
	{
		// On a two-two tie the expected most common item is a; an empty sequence yields the given
		// default z.
		Assert.Equal(("a", "z"), (new[] { "a", "b", "b", "a" }.MostCommon(), Array.Empty<string>().MostCommonOrDefault("z")));
		Assert.Equal((2, -1), (new[] { 5, 6, 7 }.IndexWhereOrDefault(i => i == 7), new[] { 5 }.IndexWhereOrDefault(i => i == 7)));
		Assert.Equal(["12", "13", "23"], new[] { 1, 2, 3 }.GetSubsets(2).Select(s => string.Concat(s)));
		// With each value as its own weight, [1, 3] averages to (1·1 + 3·3) / (1 + 3) = 2.5;
		// StdDev of [1, 3] is 1, the population form around the mean 2; an empty weighted average
		// gives 0, not NaN.
		Assert.Equal((2.5, 1.0, 0.0), (new[] { 1.0, 3.0 }.WeightedAverage(v => v, v => v), new[] { 1.0, 3.0 }.StdDev(v => v), Array.Empty<double>().WeightedAverage(v => v, v => v)));
		// Set comparison ignores order and repeats, so {1, 2} and {2, 1, 1} match.
		Assert.Equal((true, false), (new[] { new[] { 1, 2 }, new[] { 2, 1, 1 } }.AllSetsIdentical(), new[] { 1 }.IsIdenticalSet([2])));
		Assert.Equal([1, 2], new System.Collections.Generic.SynchronizedCollection<int> { 1, 2 }.ToSynchronizedArray());

		var dictionary = new Dictionary<string, int>();
		Assert.Equal((1, 1), (dictionary.GetOrAdd("k", () => 1), dictionary.GetOrAdd("k", () => 2)));

		var calls = 0;
		var cache = new ConcurrentArrayCache<string>(4);
		// Slot 2 is filled once: the first factory runs and yields v, and the second call returns
		// that v without running its own factory.
		Assert.Equal(("v", "v"), (cache.GetOrAdd(2, () => $"v{calls++}"[..1]), cache.GetOrAdd(2, () => $"w{calls++}")));
		cache.Clear();
		Assert.Equal("x", cache.GetOrAdd(2, () => "x"));
		// The cache was made with 4 slots, so index 4 is outside it.
		Assert.Throws<IndexOutOfRangeException>(() => cache.GetOrAdd(4, () => "out"));
		// Only the first factory incremented calls, which proves the second never ran.
		Assert.Equal(1, calls);

		Assert.Null(((string?)null).SerializeBinary());
		Assert.NotEmpty(new[] { 1, 2 }.SerializeBinary()!);
	}

	[Fact]
	public void DateHelpers()
	{
		// 12345 ticks past 15:30 are 1,234,500 ns, which gives the microsecond part 234 and the
		// nanosecond part 500 checked below.
		var wednesday = new DateTime(2024, 1, 3, 15, 30, 0).AddTicks(12345);

		// Weeks start on Sunday, so Wednesday 3 January belongs to the week that starts on 31
		// December of the year before.
		Assert.Equal(new DateTime(2023, 12, 31), wednesday.GetStartOfPeriod(DayPeriod.Week));
		Assert.Equal(new DateTime(2024, 1, 1), wednesday.GetStartOfPeriod(DayPeriod.Year));
		// Period ends are the last microsecond of the period, here the end of 31 January and of
		// Saturday 6 January.
		Assert.Equal(new DateTime(2024, 1, 31, 23, 59, 59, 999, 999), wednesday.GetEndOfPeriod(DayPeriod.Month));
		Assert.Equal(new DateTime(2024, 1, 6, 23, 59, 59, 999, 999), wednesday.GetEndOfPeriod(DayPeriod.Week));
		Assert.Equal((234, 500), (wednesday.Microseconds(), wednesday.Nanoseconds()));
		Assert.Equal(wednesday.AddTicks(20), wednesday.AddMicroseconds(2));
		Assert.Equal(DateTimeKind.Utc, wednesday.With(kind: DateTimeKind.Utc).Kind);
		// 1 February lies past 5 January, the second argument, and comes back as 5 January.
		Assert.Equal(new DateTime(2024, 1, 5), DateTimeExtensions.ClampTime(new DateTime(2024, 2, 1), new DateTime(2024, 1, 5), new DateTime(2024, 1, 1)));
		// CurrentTimeMS counts Unix-epoch milliseconds; the window allows for the two clock reads.
		Assert.InRange(UtilityMisc.CurrentTimeMS() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -5000, 5000);
	}

	/// <summary>
	/// A zero exit gives an empty error message even after writing to stderr or printing 200000
	/// characters; a failing exit returns its code and its stderr, for 1/0 a traceback naming
	/// ZeroDivisionError with code 1.
	/// </summary>
	[Theory]
	[InlineData("-c \"import sys\"", 0, "")]
	[InlineData("-c \"print('x' * 200000); import sys; sys.stderr.write('ignored')\"", 0, "")]
	[InlineData("-c \"import sys; sys.stderr.write('boom'); sys.exit(3)\"", 3, "boom")]
	[InlineData("-c \"1/0\"", 1, "ZeroDivisionError")]
	public async Task RunPythonExecutable_GivesTheExitCodeAndTheErrorOfAFailingRun(string arguments, int exitCode, string error)
	{
		var result = await UtilityPythonAPI.RunPythonExecutableAsync("python3", arguments);

		Assert.Equal(exitCode, result.Result);
		// For the success rows Contains with an empty string always passes, so this line is what
		// checks that the message is empty.
		Assert.Equal(error == "", result.ErrorMessage == "");
		Assert.Contains(error, result.ErrorMessage);
	}

	[Fact]
	public async Task RunPythonExecutable_FailsForAMissingExecutable()
	{
		// Starting a file that does not exist raises the process-start Win32Exception instead of
		// returning a result.
		await Assert.ThrowsAsync<Win32Exception>(() => UtilityPythonAPI.RunPythonExecutableAsync(PathOf("no-python"), ""));
	}
}
