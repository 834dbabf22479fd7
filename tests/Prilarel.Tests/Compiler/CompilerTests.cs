/*
 * Tests the Python scripts compiler at four levels: turning a file path into a Python import path,
 * reading decorated Python classes into script infos, building a package end to end through the
 * command line, and reporting build errors. Each test writes its Python sources into a fresh
 * temporary folder through NewPackage and deletes that folder when the test ends. The inspector
 * test starts Python and runs CSharpScriptCompiler's static constructor itself. The end-to-end
 * test calls the compiler program's entry point in-process, then loads the built assembly and
 * creates wrappers from it as the platform does.
 */
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using Python.Runtime;
using Spectre.Console;
using Prilarel.Python.Scripts.Api;
using Prilarel.Python.ScriptsCompiler;
using Prilarel.Python.ScriptsCompiler.Details;
using Prilarel.Python.ScriptsCompiler.Exceptions;
using Prilarel.Python.ScriptsCompiler.Helpers;
using Prilarel.Python.ScriptsCompiler.Settings;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Tests.Compiler;

/// <summary>
/// The Python scripts compiler (005) through its own classes and its command line. Python keeps
/// imported modules for the whole process, so every package here uses its own top-level folders.
/// Needs PYTHONNET_PYDLL (README).
/// </summary>
[Collection("Python")]
public class CompilerTests
{
	/// <summary>
	/// Shared indicator source. period sets every Parameter option and a numeric range, factor is a
	/// bare Parameter, and __init__ stores the _existing argument on the class so a test can check
	/// which object the wrapper passed in.
	/// </summary>
	private const string Indicator = """
		from tbapi import indicator, Parameter, NumericRange, Source, Plot

		@indicator(display_name="My SMA")
		class Sma:
			period = Parameter(14, group_name="Main", description="Bars", order=1, show_in_signature=True, numeric_range=NumericRange(1, 200, 0.5))
			factor = Parameter(1.5)
			source = Source()
			average = Plot("SMA")

			def __init__(self, _existing=None):
				Sma.last_existing = _existing
		""";

	/// <summary>
	/// The decorator text goes after the @ unchanged, so "indicator\n@tms" gives a class with two
	/// decorators.
	/// </summary>
	private static string Script(string decorator, string name, string body = "pass") => $"""
		from tbapi import *

		@{decorator}
		class {name}:
			{body}

			def __init__(self, _existing=None):
				pass
		""";

	/// <summary>
	/// Tabs become four spaces so each file is indented with spaces only, the same as the snippets
	/// appended with explicit spaces.
	/// </summary>
	private static DirectoryInfo NewPackage(params (string File, string Content)[] files)
	{
		var directory = Directory.CreateTempSubdirectory("compiler-test-");
		foreach (var (file, content) in files)
		{
			var path = Path.Combine(directory.FullName, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path)!);
			File.WriteAllText(path, content.Replace("\t", "    "));
		}
		return directory;
	}

	/// <summary>
	/// Runs the compiler's Main in this process and returns its exit code; the asserts below expect
	/// 0 on success and 1 on failure.
	/// </summary>
	private static int RunProgram(params string[] args)
		=> (int)typeof(BuildResult).Assembly.EntryPoint!.Invoke(null, [args])!;

	[Theory]
	[InlineData("indicators/sma.py", true, "indicators.sma")]
	[InlineData("sma.py", true, "sma")]
	[InlineData("a/b/c.py", false, "c")]
	public void ImportPathIsTheDottedModulePathUnderThePackage(string file, bool underPackage, string expected)
	{
		// Under a package the expected result is the relative path with slashes turned to dots and
		// .py dropped (indicators/sma.py gives indicators.sma); without a package only the file
		// name remains ("c").
		var package = Path.Combine(Path.GetTempPath(), "pkg");
		Assert.Equal(expected, PythonCompilerHelper.GetPythonScriptImportPath(Path.Combine(package, file), underPackage ? package : null));
	}

	[Fact]
	public void InspectorReadsMarkedClassesWithDescriptorsAndDetails()
	{
		PythonScriptBuilder.StartPython();
		RuntimeHelpers.RunClassConstructor(typeof(CSharpScriptCompiler).TypeHandle);
		// scripts.py also imports Other and defines an undecorated Plain, yet only Sma is
		// expected, so imported and unmarked classes are not reported. empty.py has no script, and
		// two.py has two target decorators.
		var package = NewPackage(
			("insp/scripts.py", Indicator + "\nfrom insp.other import Other\n\nclass Plain:\n    pass\n"),
			("insp/other.py", Script("strategy", "Other")),
			("insp/empty.py", "VALUE = 1\n"),
			("insp/two.py", Script("indicator\n@tms", "Two")));
		// The project file is only passed along; it is never written.
		var project = Path.Combine(package.FullName, "p.csproj");

		Assert.True(ScriptInfoInspector.TryGetScriptInfos(Path.Combine(package.FullName, "insp/scripts.py"), project, out var infos));
		var info = Assert.Single(infos);
		// The decorator picks the subnamespace and base type: @indicator gives Indicators and
		// PythonIndicatorBase.
		Assert.Equal(("Sma", "Indicators", "PythonIndicatorBase"), (info.Name, info.Subnamespace, info.BaseTypeName));
		Assert.Equal("My SMA", Assert.IsType<IndicatorDetails>(info.Metadata.ScriptDetails).DisplayName);

		var descriptors = info.Metadata.ScriptDescriptors.ToDictionary(d => d.PropertyName);
		var period = Assert.IsType<ScriptParameter>(descriptors["Period"]);
		// Snake-case names come back capitalized, and the int default 14 gives the type int.
		// NumericRange(1, 200, 0.5) maps to min 1, max 200 and step 0.5.
		Assert.Equal(("int", "Period", "Main", "Bars", 1, true), (period.PropertyType, period.ParameterName, period.GroupName, period.Description, period.Order, period.ShowInSignature));
		Assert.Equal((1.0, 200.0, 0.5), (period.NumericRange!.MinValue, period.NumericRange.MaxValue, period.NumericRange.Step));
		Assert.Equal(("double", null), (descriptors["Factor"].PropertyType, ((ScriptParameter)descriptors["Factor"]).NumericRange));
		Assert.Equal(("ISeries<double>", "Source"), (descriptors["Source"].PropertyType, Assert.IsType<ScriptSource>(descriptors["Source"]).SourceName));
		Assert.Equal(("PlotSeries", "SMA"), (descriptors["Average"].PropertyType, Assert.IsType<ScriptPlot>(descriptors["Average"]).PlotName));

		Assert.True(ScriptInfoInspector.TryGetScriptInfos(Path.Combine(package.FullName, "insp/other.py"), project, out var other));
		Assert.Equal(("Strategies", "PythonStrategyBase"), (other[0].Subnamespace, other[0].BaseTypeName));
		// A bare @strategy carries no details.
		Assert.Null(other[0].Metadata.ScriptDetails);
		Assert.False(ScriptInfoInspector.TryGetScriptInfos(Path.Combine(package.FullName, "insp/empty.py"), project, out _));
		var error = Assert.Throws<PythonCompileException>(() => ScriptInfoInspector.TryGetScriptInfos(Path.Combine(package.FullName, "insp/two.py"), project, out _));
		Assert.EndsWith("two.py", error.PythonScriptFilePath);
		package.Delete(true);
	}

	[Fact]
	public void InitThenBuildZipsTheWrapperAssemblyAndTheSources()
	{
		var package = NewPackage(
			("e2e_ind/sma.py", Indicator),
			("e2e_draw/line.py", Script("drawing(points_count=2)", "Line", "width = Parameter(2)")),
			("e2e_strat/cross.py", Script("strategy", "Cross", "enabled = Parameter(True, name=\"On\")")),
			("e2e_bars/bars.py", Script("bar_type", "Renko") + "\n" + Script("tms", "Exit")));
		var path = package.FullName;

		// init fails on a folder that does not exist, and build fails in a folder that init has
		// not yet set up.
		Assert.Equal(1, RunProgram("init", "-p", Path.Combine(path, "missing")));
		Assert.Equal(1, RunProgram("build", "-p", path));
		Assert.Equal(0, RunProgram("init", "-p", path));
		Assert.Contains($"name = \"{package.Name}\"", File.ReadAllText(Path.Combine(path, "package.config.toml")));
		// -n E2e names the zip under bin, the assembly inside it and the root namespace of the
		// wrappers.
		Assert.Equal(0, RunProgram("build", "-p", path, "-n", "E2e"));

		var extracted = Path.Combine(path, "extracted");
		ZipFile.ExtractToDirectory(Path.Combine(path, "bin", "E2e.zip"), extracted);
		Assert.True(File.Exists(Path.Combine(extracted, "e2e_ind", "sma.py")));
		Assert.True(File.Exists(Path.Combine(extracted, "package.config.toml")));
		var assembly = Assembly.LoadFrom(Path.Combine(extracted, "E2e.dll"));

		// Renko and Exit share bars.py and both land in BarTypes, while Exit's base type still
		// follows its own @tms decorator.
		var expectedBases = new Dictionary<string, Type>
		{
			["E2e.Indicators.Sma"] = typeof(PythonIndicatorBase),
			["E2e.Drawings.Line"] = typeof(PythonDrawingBase),
			["E2e.Strategies.Cross"] = typeof(PythonStrategyBase),
			["E2e.BarTypes.Renko"] = typeof(PythonBarTypeBase),
			["E2e.BarTypes.Exit"] = typeof(PythonTmsBase),
		};
		Assert.Equal(expectedBases, assembly.GetExportedTypes().ToDictionary(t => t.FullName!, t => t.BaseType!));

		var smaType = assembly.GetType("E2e.Indicators.Sma")!;
		var period = smaType.GetProperty("Period")!;
		var parameter = period.GetCustomAttribute<ParameterAttribute>()!;
		// show_in_signature=True becomes NullableBool.True on the attribute.
		Assert.Equal(("Period", "Main", "Bars", 1, Prilarel.Core.NullableBool.True), (parameter.Name, parameter.GroupName, parameter.Description, parameter.Order, parameter.ShowInSignature));
		var range = period.GetCustomAttribute<NumericRangeAttribute>()!;
		Assert.Equal((1.0, 200.0, 0.5), (range.MinValue, range.MaxValue, range.Step));
		Assert.Equal(typeof(ISeries<double>), smaType.GetProperty("Source")!.PropertyType);
		Assert.Equal("SMA", smaType.GetProperty("Average")!.GetCustomAttribute<PlotAttribute>()!.Name);
		Assert.Equal("On", assembly.GetType("E2e.Strategies.Cross")!.GetProperty("Enabled")!.GetCustomAttribute<ParameterAttribute>()!.Name);

		// The platform's way: the parameterless constructor creates the Python object with _existing.
		var sma = (PythonIndicatorBase)Activator.CreateInstance(smaType)!;
		Assert.Equal("My SMA", sma.DisplayName);
		// Source counts among the parameters; the Average plot does not.
		Assert.Equal(["Factor", "Period", "Source"], sma.Parameters.Keys.Order());
		Assert.Equal("SMA", ((PlotSeries)smaType.GetProperty("Average")!.GetValue(sma)!).Name);
		using (Py.GIL())
		{
			// The wrapper's constructor passed the wrapper itself as _existing, so the Python
			// class attribute holds the same object.
			Assert.Same(sma, Py.Import("e2e_ind.sma").GetAttr("Sma").GetAttr("last_existing").AsManagedObject(typeof(object)));
		}
		// points_count=2 on the decorator becomes PointsCount.
		Assert.Equal(2, ((PythonDrawingBase)Activator.CreateInstance(assembly.GetType("E2e.Drawings.Line")!)!).PointsCount);
		package.Delete(true);
	}

	/// <summary>
	/// Written to two packages, so the same class name appears twice in one build.
	/// </summary>
	private const string Dup = "from tbapi import *\n@strategy\nclass Dup:\n    pass\n";

	[Theory]
	[InlineData("err_syntax/broken.py", "class Broken(:\n", null, "SyntaxError")]
	[InlineData("err_dup_a/a.py", Dup, "err_dup_b/b.py", "Duplicate name found: Dup")]
	[InlineData("err_two/two.py", "from tbapi import *\n@indicator\n@drawing\nclass Two:\n    pass\n", null, "Multiple target decorators")]
	[InlineData("err_run/run.py", "import missing_module_of_test\n", null, "err_run/run.py, line 1")]
	public async Task BuildFailsWithAReadableMessage(string file, string content, string? secondFile, string expected)
	{
		// Every case gets a valid config, so the failure comes from the Python sources. The
		// duplicate case writes the same content to a second file.
		var files = new List<(string, string)> { (file, content), ("package.config.toml", "name = \"err\"\nversion = \"1.0.0.0\"\n") };
		if (secondFile is not null)
			files.Add((secondFile, content));
		var package = NewPackage([.. files]);

		// Build takes a Spectre status context, so it runs inside AnsiConsole.Status.
		var result = await AnsiConsole.Status().StartAsync("Building", async ctx =>
		{
			using var builder = new PythonScriptBuilder();
			return await builder.Build(package, "", false, new DebugSettings(false, 5678), ctx);
		});

		Assert.False(result.IsSuccess);
		Assert.Contains(expected, result.Message);
		// A failed build leaves no zip named after the config's name.
		Assert.False(File.Exists(Path.Combine(package.FullName, "bin", "err.zip")));
		package.Delete(true);
	}
}
