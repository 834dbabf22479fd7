/*
 * Tests file-backed storage helpers: FileCache, which keeps a factory's value in a JSON file until
 * it expires, including a failing factory and two overlapping calls on one thread; the XML
 * settings writer and reader under an altered culture, plain and encrypted; and string encryption.
 * The Cache helper points every cache it builds at the same file and records what each factory
 * call receives, so later caches see earlier ones' files.
 */
using System.Globalization;
using System.Text;
using Prilarel.Model.Shared;

namespace Prilarel.Tests.ModelShared;

public class StorageTests : TempFolder
{
	public record Box(int Calls);

	/// <summary>
	/// The factory receives the current value, or null when there is none, and returns its count
	/// plus one.
	/// </summary>
	private FileCache<Box> Cache(int expirationDays, List<Box?> seen) => new(PathOf("cache", "box.json"), expirationDays)
	{
		ValueFactory = current =>
		{
			seen.Add(current);
			return Task.FromResult(new Box((current?.Calls ?? 0) + 1));
		},
	};

	[Fact]
	public async Task FileCache_ReusesTheFileUntilItExpires()
	{
		var seen = new List<Box?>();

		// No file exists yet, so the factory runs with null and yields Box(1).
		Assert.Equal(new Box(1), await Cache(7, seen).GetAsync());
		// Another cache on the same file reads it rather than calling the factory.
		Assert.Equal(new Box(1), await ((IFileCache)Cache(7, seen)).GetAsync());
		Assert.Single(seen);

		// With 0 days everything is stale: the file is skipped, then the value in memory is updated.
		var stale = Cache(0, seen);
		await stale.GetAsync();
		Assert.Equal(new Box(2), await stale.GetAsync());
		// Traced: the first cache passed null; the stale cache's first call skipped the file and
		// also passed null; its second call passed the in-memory Box(1) and produced Box(2).
		Assert.Equal([null, null, new Box(1)], seen);
	}

	[Fact]
	public async Task FileCache_WrapsAFailingFactory()
	{
		var cache = new FileCache<Box>(PathOf("box.json"), 1) { ValueFactory = _ => throw new InvalidOperationException("down") };

		var exception = await Assert.ThrowsAsync<Exception>(cache.GetAsync);

		// The wrapper is a plain Exception whose message names the cached type and whose inner
		// exception is the original.
		Assert.Contains("Box", exception.Message);
		Assert.IsType<InvalidOperationException>(exception.InnerException);
	}

	[Fact]
	public async Task FileCache_ASecondCallerOnTheOnlyThread_GetsItsOwnValueWhenTheFirstFails()
	{
		// A bare file name: the cache file lands in the working folder.
		var file = $"{Guid.NewGuid()}.json";
		var gate = new TaskCompletionSource();
		var calls = 0;
		// Both calls wait on the gate. The first factory call throws and the second returns
		// Box(2).
		var cache = new FileCache<Box>(file, 1) { ValueFactory = async _ => { await gate.Task; return ++calls == 1 ? throw new InvalidOperationException("down") : new Box(calls); } };
		// All posted callbacks run on one background thread, so the two GetAsync calls and their
		// continuations share a thread.
		using var context = new OneThreadContext();
		var started = new TaskCompletionSource<Task<Box>[]>();
		try
		{
			// The second call comes while the first awaits its factory on the same thread.
			context.Post(_ => started.SetResult([cache.GetAsync(), cache.GetAsync()]), null);
			// The timeout keeps the test from hanging if the posted callback never runs.
			var calling = await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
			// Opening the gate lets both waiting factories finish.
			gate.SetResult();

			await Assert.ThrowsAsync<Exception>(() => calling[0]);
			// The second caller gets its own value rather than the first caller's failure.
			Assert.Equal(new Box(2), await calling[1].WaitAsync(TimeSpan.FromSeconds(5)));
		}
		finally
		{
			// The file sits in the working folder rather than the temp folder, so it is removed
			// here.
			File.Delete(file);
		}
	}

	private sealed class OneThreadContext : SynchronizationContext, IDisposable
	{
		private readonly System.Collections.Concurrent.BlockingCollection<(SendOrPostCallback, object?)> _queue = [];

		/// <summary>
		/// The thread installs this context as its own, so awaits inside callbacks resume through
		/// Post on the same thread; the loop ends once adding is completed.
		/// </summary>
		public OneThreadContext() => new Thread(() =>
		{
			SetSynchronizationContext(this);
			foreach (var (callback, state) in _queue.GetConsumingEnumerable())
				callback(state);
		}) { IsBackground = true }.Start();

		public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));

		/// <summary>
		/// Completing the queue ends the thread's loop, and because the thread is a background one
		/// it never keeps the process alive.
		/// </summary>
		public void Dispose() => _queue.CompleteAdding();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void XmlSettings_RoundTripWhateverTheCulture(bool encrypted)
	{
		// Thai: Buddhist calendar years; decimal comma: what is written must not follow the culture.
		var culture = (CultureInfo)new CultureInfo("th-TH").Clone();
		// The comma decimal separator makes any culture-dependent number text differ from the
		// invariant form.
		culture.NumberFormat.NumberDecimalSeparator = ",";
		var previous = CultureInfo.CurrentCulture;
		// The previous culture is restored in finally, so a failed assertion does not leak the
		// altered culture.
		CultureInfo.CurrentCulture = culture;
		try
		{
			var time = new DateTime(2024, 1, 31, 23, 59, 58);
			var builder = new StringBuilder();
			UtilitySerializer.OpenChild(builder, "SETTINGS");
			UtilitySerializer.WriteDouble(builder, "D", 1.5);
			UtilitySerializer.WriteDoubleArray(builder, "DA", [0.25, 2]);
			UtilitySerializer.WriteBoolArray(builder, "BA", [true, false]);
			UtilitySerializer.WriteDateTime(builder, "T", time);
			// A less-than sign checks that the text is escaped in the XML.
			UtilitySerializer.WriteString(builder, "S", "a < b");
			UtilitySerializer.WriteStringArray(builder, "SA", ["x", "y"]);
			UtilitySerializer.WriteInt(builder, "I", 42);
			UtilitySerializer.CloseChild(builder, "SETTINGS");
			var path = PathOf("settings.xml");

			if (encrypted)
				UtilityXmlParser.WriteEncryptedXmlFile(path, UtilitySerializer.ToXmlDocument(builder));
			else
				UtilityXmlParser.WriteXmlFile(path, UtilitySerializer.ToXmlDocument(builder));
			var node = (encrypted ? UtilityXmlParser.ReadEncryptedXmlFile(path) : UtilityXmlParser.ReadXmlFile(path)).GetChild("SETTINGS");

			// The encrypted file must not contain even the element name as plain text.
			Assert.Equal(encrypted, !File.ReadAllText(path).Contains("SETTINGS"));
			Assert.Equal(1.5, node.ReadDouble("D"));
			Assert.Equal([0.25, 2], node.ReadDoubleArray("DA"));
			Assert.Equal([true, false], node.ReadBoolArray("BA"));
			Assert.Equal(time, node.ReadDateTime("T"));
			Assert.Equal("a < b", node.ReadString("S"));
			Assert.Equal(["x", "y"], node.ReadStringArray("SA"));
			// A missing integer falls back to the given default of 7, and a missing date reads as
			// DateTime.MaxValue.
			Assert.Equal((42, 7, DateTime.MaxValue), (node.ReadInt("I"), node.ReadInt("MISSING", 7), node.ReadDateTime("MISSING")));
		}
		finally
		{
			CultureInfo.CurrentCulture = previous;
		}
	}

	[Theory]
	[InlineData(null)]
	[InlineData("0123456789abcdef0123456789abcdef")]
	public void Encryption_RoundTrips(string? key)
	{
		// Non-ASCII letters check that the text encoding survives the round trip, with and without
		// a key.
		var encrypted = "Special sessions: ÄÖ".EncryptString(key);

		Assert.NotEqual("Special sessions: ÄÖ", encrypted);
		Assert.Equal("Special sessions: ÄÖ", encrypted.DecryptString(key));
	}

	[Fact]
	public void Decryption_GivesBackTextItCannotDecrypt()
	{
		// Text that is not base64 comes back unchanged instead of throwing.
		Assert.Equal("not base64!", "not base64!".DecryptString());
	}
}
