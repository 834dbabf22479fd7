/*
 * Covers JSON versioning and migrations, the Python package config read from TOML, a Newtonsoft
 * converter that calls a hook after each object it reads, and reading several JSON objects back to
 * back from one stream. Doc declares migrations to versions 2 and 3, each appending a letter to
 * Text, which lets the text show which migrations ran. File tests use the TempFolder base for
 * Folder and PathOf.
 */
using System.Text;
using Prilarel.Model.Shared;
using Tomlyn;

namespace Prilarel.Tests.ModelShared;

public class JsonTests : TempFolder
{
	private sealed class Doc : IHasJsonVersionId, IHasJsonMigrations<Doc>
	{
		/// <summary>
		/// Every Doc starts at the initial version; the theory overrides it to start later.
		/// </summary>
		public long JsonVersionId { get; set; } = IHasJsonVersionId.InitialVersionId;
		public string Text { get; init; } = "a";
		/// <summary>
		/// The list is static on the type, so LatestJsonVersionId can be read from the type alone
		/// without an instance.
		/// </summary>
		public static JsonMigration<Doc>[] Migrations { get; } = [new Append { VersionId = 2, Suffix = "b" }, new Append { VersionId = 3, Suffix = "c" }];
	}

	// Returns a new instance, so the runner must keep what a migration gives back.
	private sealed class Append : JsonMigration<Doc>
	{
		public string Suffix { get; init; } = "";
		/// <summary>
		/// The version is copied unchanged, so the version the theory sees after migrating must be
		/// set by the runner, not by Append.
		/// </summary>
		public override Doc MigrateUp(Doc entity) => new() { JsonVersionId = entity.JsonVersionId, Text = entity.Text + Suffix };
	}

	private sealed class Bare : IHasJsonVersionId, IHasJsonMigrations<Bare>
	{
		public long JsonVersionId { get; set; } = IHasJsonVersionId.InitialVersionId;
		public static JsonMigration<Bare>[] Migrations => [];
	}

	/// <summary>
	/// Reads the static member through the generic constraints, since it cannot be reached from an
	/// instance.
	/// </summary>
	private static long Latest<T>() where T : IHasJsonVersionId, IHasJsonMigrations<T> => T.LatestJsonVersionId;

	public record Item(int A);

	/// <summary>
	/// Rows: from 1 with no cap both run, giving abc at 3. A cap of 2 stops after the first, giving
	/// ab. Starting at 2 runs only the version 3 migration, giving ac, and starting at 3 runs none.
	/// </summary>
	[Theory]
	[InlineData(1, long.MaxValue, 3, "abc")]
	[InlineData(1, 2, 2, "ab")]
	[InlineData(2, long.MaxValue, 3, "ac")]
	[InlineData(3, long.MaxValue, 3, "a")]
	public void JsonMigrate_RunsThePendingMigrationsUpToTheCap(long from, long cap, long version, string text)
	{
		var doc = new Doc { JsonVersionId = from }.JsonMigrate(cap);

		Assert.Equal((version, text), (doc.JsonVersionId, doc.Text));
	}

	[Fact]
	public void LatestVersion_IsTheNewestMigrationOrTheInitialOne()
	{
		Assert.Equal(3, Latest<Doc>());
		Assert.Equal(IHasJsonVersionId.InitialVersionId, Latest<Bare>());

		var bare = new Bare();
		// With no migrations the same instance comes back.
		Assert.Same(bare, bare.JsonMigrate(long.MaxValue));
		// RunJsonMigrations takes its cap from the list, so it needs at least one migration.
		Assert.Throws<InvalidOperationException>(() => bare.RunJsonMigrations());
	}

	[Fact]
	public async Task PackageConfig_ReadsWhatTheCompilerInitWrites()
	{
		// The file is written with Tomlyn from the model, and the reader must rebuild an equal
		// record.
		var written = new PythonPackageConfig { Name = "pkg", Version = "1.0.0.0" };
		File.WriteAllText(PathOf(UtilityPythonScriptPackage.PackageConfigFileName), Toml.FromModel(written));

		var read = await UtilityPythonScriptPackage.ConfigFromPackageAsync(Folder);

		Assert.Equal(written, read);
		// ToString() is the key pairing a package with its assembly: same name and version, same text.
		Assert.Equal(written.ToString(), UtilityPythonScriptPackage.ConfigFromPackage(Folder)!.ToString());
		Assert.NotEqual(written.ToString(), (written with { Version = "2" }).ToString());
	}

	/// <summary>
	/// Rows: a missing file, TOML with no value, and an unknown key all give null from both the
	/// sync and the async reader.
	/// </summary>
	[Theory]
	[InlineData(null)]
	[InlineData("name = ")]
	[InlineData("name = \"pkg\"\ncolour = \"red\"")]
	public async Task PackageConfig_IsNullForAMissingFileOrBadText(string? text)
	{
		if (text != null)
			File.WriteAllText(PathOf(UtilityPythonScriptPackage.PackageConfigFileName), text);

		Assert.Null(UtilityPythonScriptPackage.ConfigFromPackage(Folder));
		Assert.Null(await UtilityPythonScriptPackage.ConfigFromPackageAsync(Folder));
	}

	private sealed class CountingConverter : JsonDeserializerWithPostOperation<Item>
	{
		public int Calls { get; private set; }
		public override void OnAfterSerialization(Item instance) => Calls++;
	}

	[Fact]
	public void PostOperationConverter_RunsOncePerObject_AndReadsNullAsNull()
	{
		var converter = new CountingConverter();

		// Three elements produce only two hook calls: the null element is returned as null without
		// reaching OnAfterSerialization.
		Assert.Equal([new Item(1), null, new Item(2)], Newtonsoft.Json.JsonConvert.DeserializeObject<Item?[]>("[{\"A\":1},null,{\"A\":2}]", converter)!);
		Assert.Equal(2, converter.Calls);
	}

	/// <summary>
	/// Rows: a 4-byte buffer is smaller than one object, so objects span reads; a truncated
	/// trailing object is dropped while the call still succeeds; whitespace alone yields an empty
	/// result.
	/// </summary>
	[Theory]
	[InlineData("{\"A\":1} {\"A\":2}\n{\"A\":3}", 4, new[] { 1, 2, 3 })]
	[InlineData("{\"A\":1}{\"A\":2", 4096, new[] { 1 })]
	[InlineData("  ", 16, new int[0])]
	public void MultipleValueStream_ReadsObjectsBackToBack(string json, int bufferSize, int[] expected)
	{
		using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));

		Assert.True(JsonSerializationService.TryDeserializeMultipleValueStream<Item>(stream, out var items, bufferSize: bufferSize));
		Assert.Equal(expected, items.Select(item => item.A));
	}

	[Theory]
	[InlineData("{\"A\":1} [2]")]
	[InlineData("{\"A\":1} {\"A\":}")]
	public void MultipleValueStream_FailsOnANonObjectOrBadJson(string json)
	{
		using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));

		// A valid first object does not save the call: an array or a broken value makes it fail
		// and leaves items null.
		Assert.False(JsonSerializationService.TryDeserializeMultipleValueStream<Item>(stream, out var items));
		Assert.Null(items);
	}
}
