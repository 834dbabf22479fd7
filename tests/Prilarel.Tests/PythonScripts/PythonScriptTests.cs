/*
 * Builds a real Python script package with the compiler's own entry point, loads its zip the way
 * the platform does, and drives one script of each kind through its .NET wrapper with recording
 * fakes for the order managers, drawing context and chart scale. LoadPackage has to run before any
 * wrapper is created: it puts the extracted folder first on the Python path, drops modules the
 * build already imported and registers the package with its assembly. The second test shows that
 * creating a wrapper fails without such a registration. Both tests share one Python runtime and
 * its module state, and xunit does not run tests of the Python collection in parallel.
 */
#pragma warning disable CS0618 // PythonInteropService is marked as used by Python only
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using Python.Runtime;
using Prilarel.Core.Enums;
using Prilarel.Model.Shared;
using Prilarel.Python.Scripts.Api;
using Prilarel.Python.ScriptsCompiler;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;
using Prilarel.Scripts.Api.Models;
using Prilarel.Tests.ScriptsApi;
using BarType = Prilarel.Scripts.Api.Bases.BarType;

namespace Prilarel.Tests.PythonScripts;

/// <summary>
/// Python script packages as the platform runs them: built by the compiler from the examples of
/// `init --examples` and two scripts of the test, loaded from the zip and driven through the
/// wrappers. Needs PYTHONNET_PYDLL (README).
/// </summary>
[Collection("Python")]
public class PythonScriptTests
{
	/// <summary>
	/// Written before init, which keeps it in place of its own example.
	/// </summary>
	private const string Tms = """
		from tbapi import tms, TradeManagementStrategy, Parameter

		@tms
		class Exits(TradeManagementStrategy):
			percent = Parameter(1.5)

			def on_entry_order(self, order):
				self.SetStopLossPercent(order, self.percent, "stop")
		""";

	/// <summary>
	/// Imports ExampleSma from example_indicator, a module that only the examples written by init
	/// provide, so the build needs --examples.
	/// </summary>
	private const string Strategy = """
		import clr
		clr.AddReference("Prilarel.Scripts.Api")
		from Prilarel.Scripts.Api.Enums import OrderAction
		from tbapi import strategy, Strategy, Parameter
		from example_indicator import ExampleSma

		@strategy
		class Cross(Strategy):
			quantity = Parameter(2.0)

			def initialize(self):
				self.sma = ExampleSma()
				self.sma.period = 2

			def on_bar(self, index):
				if self.Bars.Close[index] > self.sma.average[index]:
					self.ExecuteMarketOrder(OrderAction.Buy, self.quantity, comment=f"bar {index}")

			def on_order_update(self, order):
				self.CancelOrder(order, f"seen #{order.Id}")
		""";

	/// <summary>
	/// Runs the compiler's Main in this process and returns its exit code; the cast expects Main to
	/// return int.
	/// </summary>
	private static int RunProgram(params string[] args)
		=> (int)typeof(BuildResult).Assembly.EntryPoint!.Invoke(null, [args])!;

	[Fact]
	public void APackageOfExamplesRunsEachKindOfScriptInPython()
	{
		var package = Directory.CreateTempSubdirectory("python-scripts-test-");
		var path = package.FullName;
		// The raw strings are tab-indented, and the tabs become four spaces before the files are
		// written.
		File.WriteAllText(Path.Combine(path, "example_tms.py"), Tms.Replace("\t", "    "));
		File.WriteAllText(Path.Combine(path, "t7_strategy.py"), Strategy.Replace("\t", "    "));
		Assert.Equal(0, RunProgram("init", "-p", path, "--examples"));
		// The name T7 yields bin/T7.zip and, inside it, T7.dll.
		Assert.Equal(0, RunProgram("build", "-p", path, "-n", "T7"));
		var assembly = LoadPackage(Path.Combine(path, "bin", "T7.zip"));
		Assert.Equal(["Cross", "ExampleRangeBars", "ExampleSma", "ExampleSmaCross", "ExampleTrendLine", "Exits"],
			assembly.GetExportedTypes().Select(t => t.Name).Order());
		var bars = TestBars.Series(100, 102, 104, 103, 101);

		// The default lives in Python; the value the platform sets on the wrapper is the one used.
		var sma = Create<Indicator>(assembly, "ExampleSma");
		var period = sma.GetType().GetProperty("Period")!;
		Assert.Equal(3, period.GetValue(sma));
		period.SetValue(sma, 2);
		sma.Initialize(null!, bars);
		// With period 2 over closes 100, 102, 104, 103, 101, the first value has no pair and is
		// NaN, then (100 + 102) / 2 = 101, 103, 103.5 and (103 + 101) / 2 = 102.
		Assert.Equal([double.NaN, 101, 103, 103.5, 102], Enumerable.Range(0, 5).Select(i => sma.Plots[0][i]));

		// Its SMA is created in Python and calculated when read; orders arrive as IOrder.
		var strategy = Create<Strategy>(assembly, "Cross");
		var broker = Recorder.Create<IStrategyOrderManager>();
		strategy.OrderManager = broker;
		strategy.Initialize(null!, bars);
		// The ExampleSma made in Python's initialize becomes the strategy's only child, wrapped as
		// a PythonIndicatorBase.
		Assert.IsAssignableFrom<PythonIndicatorBase>(Assert.Single(strategy.Children));
		// Only bars 1 and 2 close above the average (102 > 101, 104 > 103); bar 0 compares with
		// NaN and bars 3 and 4 are below, so two market orders are expected.
		for (var i = 0; i < bars.Count; i++)
			strategy.OnBar(i);
		var order = new Order(7);
		strategy.OnOrderUpdate(order);
		// Day and the trailing False come from default parameters that the script does not pass.
		Assert.Equal(["ExecuteMarketOrder(Buy, 2, Day, bar 1)", "ExecuteMarketOrder(Buy, 2, Day, bar 2)", "CancelOrder(Order { Id = 7 }, seen #7, False)"],
			Text(broker));
		// The order reaching CancelOrder is the same instance that was handed to the Python
		// callback.
		Assert.Same(order, ((Recorder)(object)broker).Calls[2].Args[0]);

		var exits = Create<TradeManagementStrategy>(assembly, "Exits");
		var manager = Recorder.Create<ITradeManagementStrategyScriptBase>();
		exits.OrderManager = manager;
		exits.Initialize(null!, bars);
		// on_entry_order uses the class-level Parameter default of 1.5 as the stop percent.
		exits.OnEntryOrderSafe(order);
		Assert.Equal(["SetStopLossPercent(Order { Id = 7 }, 1.5, stop)"], Text(manager));

		// A Python error in a callback is the script's; the next render draws through IDrawingContext.
		var drawing = Create<Drawing>(assembly, "ExampleTrendLine");
		var context = new DrawingContext();
		drawing.Initialize(null!, bars);
		// This first render runs before Points and ChartScale are set; the Python error is caught
		// into the drawing's Exception instead of escaping.
		drawing.OnRenderSafe(context);
		Assert.Contains("not subscriptable", Assert.IsType<PythonException>(drawing.Exception).Message);
		drawing.Points = new ChartPoints { new ChartPoint(10, 20), new ChartPoint(30, 40) };
		drawing.ChartScale = Recorder.Create<IChartScale>();
		drawing.OnRenderSafe(context);
		var calls = context.Calls;
		Assert.Equal(["DrawLine", "DrawText"], calls.Select(c => c.Name));
		// The line is checked by the X of its first point, the Y of its second, its colour and its
		// thickness.
		Assert.Equal((10.0, 40.0, Color.Blue, 2), (((IPoint)calls[0].Args[0]).X, ((IPoint)calls[0].Args[1]).Y, calls[0].Args[2], calls[0].Args[3]));
		Assert.Equal("+0.00", calls[1].Args[1]);

		var rangeBars = Create<BarType>(assembly, "ExampleRangeBars");
		foreach (var bar in bars)
			rangeBars.OnDataPointSafe(bar);
		// Five data points give three range bars, each compared as open, high and close.
		Assert.Equal([(100.0, 102.0, 102.0), (104, 104, 103), (101, 101, 101)], rangeBars.Bars.Select(b => (b.Open, b.High, b.Close)));
		package.Delete(true);
	}

	[Theory]
	[InlineData(null, "Package config file not found")]
	[InlineData("name = \"unknown\"\nversion = \"1.0\"\n", "Wrong package config file format")]
	public void CreateWrapperInstanceNeedsARegisteredPackageAboveTheScript(string? config, string expected)
	{
		// No package is registered, so the script's own folder decides which error comes back.
		PythonScriptBuilder.StartPython();
		UtilityPythonAPI.UpdateAssembliesMetadata([]);
		var folder = Directory.CreateTempSubdirectory("wrapper-test-");
		var script = Path.Combine(folder.FullName, "script.py");
		File.WriteAllText(script, "");
		if (config is not null)
			File.WriteAllText(Path.Combine(folder.FullName, "package.config.toml"), config);

		// Assert.Throws matches the exact type Exception, not a subclass.
		var error = Assert.Throws<Exception>(() => PythonInteropService.CreateWrapperInstance(script, "Script"));
		Assert.StartsWith(expected, error.Message);
		folder.Delete(true);
	}

	/// <summary>
	/// The platform's part: the extracted package goes first on the path (the build imported the
	/// scripts from its own work folder), scripts may be created in Python, and the package is
	/// registered with its assembly.
	/// </summary>
	private static Assembly LoadPackage(string zipPath)
	{
		var folder = Path.Combine(Path.GetDirectoryName(zipPath)!, "extracted");
		ZipFile.ExtractToDirectory(zipPath, folder);
		// Python state may only be touched while holding the GIL.
		using (Py.GIL())
		{
			using var scope = Py.CreateScope();
			scope.Set("folder", folder);
			// Cached example_ and t7_ modules are removed so the next import loads the extracted
			// copies instead of those the build imported.
			scope.Exec("""
				import os, sys
				for name in [name for name in sys.modules if name.startswith(("example_", "t7_"))]:
				    del sys.modules[name]
				sys.path.insert(0, folder)
				os.environ["INSTANTIATION_ENABLED"] = "1"
				""");
		}

		// The assembly inside the zip shares the zip's base name.
		var assemblyPath = Path.Combine(folder, Path.GetFileNameWithoutExtension(zipPath) + ".dll");
		var assembly = Assembly.LoadFrom(assemblyPath);
		// The package is registered from the config in the extracted folder, together with the
		// assembly path and the loaded assembly.
		UtilityPythonAPI.UpdateAssembliesMetadata([new(UtilityPythonScriptPackage.ConfigFromPackage(folder)!, assemblyPath, assembly)]);
		return assembly;
	}

	/// <summary>
	/// Formats each recorded call as Name(arg, ...) with the invariant culture, so 1.5 never prints
	/// with a comma; records print through their generated ToString, as in Order { Id = 7 }.
	/// </summary>
	private static IEnumerable<string> Text(object recorder)
		=> ((Recorder)recorder).Calls.Select(c => $"{c.Name}({string.Join(", ", c.Args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)))})");

	/// <summary>
	/// Finds the exported type by simple name; Single throws if none or several match.
	/// </summary>
	private static T Create<T>(Assembly assembly, string name)
		=> (T)Activator.CreateInstance(assembly.GetExportedTypes().Single(t => t.Name == name))!;

	private sealed record Order(int Id) : IOrder;

	/// <summary>
	/// Time and Value start as the x and y coordinates, and Index is fixed at 0.
	/// </summary>
	private sealed class ChartPoint(double x, double y) : Point(x, y), IChartPoint
	{
		public int Index => 0;
		public IComparable Time { get; set; } = x;
		public IComparable Value { get; set; } = y;
	}

	/// <summary>
	/// Records the lines and texts drawn (a proxy's parameters have no names, which pythonnet needs
	/// for the default arguments).
	/// </summary>
	private sealed class DrawingContext : IDrawingContext
	{
		public List<(string Name, object?[] Args)> Calls { get; } = [];
		public ISize RenderSize => new Size();
		public ISize MeasureText(string text, Font font) => new Size();
		/// <summary>
		/// Only origin, text and colour are recorded; the font is dropped.
		/// </summary>
		public void DrawText(IPoint origin, string text, Color color, Font? font = null) => Calls.Add((nameof(DrawText), [origin, text, color]));
		/// <summary>
		/// Only this overload records points, colour and thickness; the Stroke overload and the
		/// other drawing methods record nothing.
		/// </summary>
		public void DrawLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid) => Calls.Add((nameof(DrawLine), [pointA, pointB, color, thickness]));
		public void DrawLine(IPoint pointA, IPoint pointB, Stroke stroke) { }
		public void DrawImage(IPoint origin, Color[,] pixels) { }
		public void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawEllipse(IPoint center, double radiusX, double radiusY, Color? fillColor, Stroke stroke) { }
		public void DrawRay(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawRay(IPoint pointA, IPoint pointB, Stroke stroke) { }
		public void DrawExtendedLine(IPoint pointA, IPoint pointB, Color color, int thickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawExtendedLine(IPoint pointA, IPoint pointB, Stroke stroke) { }
		public void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawRectangle(IPoint pointA, double width, double height, Color? fillColor, Stroke stroke) { }
		public void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawRectangle(IPoint pointA, IPoint pointB, Color? fillColor, Stroke stroke) { }
		public void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Color? lineColor = null, int lineThickness = 1, LineStyle lineStyle = LineStyle.Solid) { }
		public void DrawPolygon(IEnumerable<IPoint> points, Color? fillColor, Stroke stroke) { }
		public void DrawArrow(ArrowInfo arrowInfo, Color? fillColor, Stroke stroke) { }
	}

	private sealed class ChartPoints : List<IChartPoint>, IChartPoints
	{
		public void Add(IComparable xDataValue, IComparable yDataValue) => Add(new ChartPoint(0, 0));
	}
}
