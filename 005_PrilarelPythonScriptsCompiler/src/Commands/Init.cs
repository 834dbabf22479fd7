/*
 * Sets up a new project in a directory that already exists. It first checks that the directory
 * exists, then writes a TOML package config named after that directory. When asked, it also writes
 * one example Python script of each kind. The config is always written first, and the examples
 * follow only with the examples flag. Nothing here creates the directory, so a missing one ends
 * the command with exit code 1 before any file is written.
 */
using System.ComponentModel;
using Spectre.Console.Cli;
using Spectre.Console;
using Prilarel.Model.Shared;
using Tomlyn;

namespace Prilarel.Python.ScriptsCompiler.Commands;

[Description("Initializes a new project in the current or specified directory")]
class Init : AsyncCommand<Init.Settings>
{
    public class Settings : CommandSettings
    {
        [CommandOption("-e|--examples")]
        [Description("Include example files")]
        public bool ExamplesEnabled { get; set; }
        
        [CommandOption("-p|--path")]
        [Description("The directory where the project will be initialized. Defaults to the current working directory")]
        public DirectoryInfo Path { get; set; } = new DirectoryInfo(Environment.CurrentDirectory);
    }

    protected override async Task<int>  ExecuteAsync(CommandContext context, Settings settings, CancellationToken cancellationToken)
    {
        var directoryInfo = settings.Path;
        if (!directoryInfo.Exists)
        {
            AnsiConsole.MarkupLine($"[red]Failed to initialize project ...[/]");
            AnsiConsole.MarkupLine($"[red]Error: Directory {directoryInfo.FullName} does not exist.[/]");
            return 1;
        }
        
        // Comes first and has no exists check, so any config file already at that name is
        // replaced.
        await GeneratePackageConfigAsync(directoryInfo);

        // The examples flag defaults to false, so by default only the config file is written.
        if (settings.ExamplesEnabled)
        {
            await GenerateExamplesAsync(directoryInfo);
        }
        
        // Reached only when the directory existed; a failed write throws out of the command rather
        // than returning 1.
        return 0;
    }
    
    /// <summary>
    /// Takes FileSystemInfo since it needs only Name and FullName from the directory.
    /// </summary>
    private async Task GeneratePackageConfigAsync(FileSystemInfo directoryInfo)
    {                
        // The project name is the directory's own name, not its full path: for a directory named
        // demo the config gets Name demo and Version 1.0.0.0.
        var content = Toml.FromModel(new PythonPackageConfig() { Name = directoryInfo.Name, Version = "1.0.0.0" });
        // File.WriteAllTextAsync creates the file or overwrites an existing one, unlike the
        // example files, which are skipped when present.
        await File.WriteAllTextAsync(Path.Combine(directoryInfo.FullName, UtilityPythonScriptPackage.PackageConfigFileName), content);
    }
    
    /// <summary>
    /// One short script of each kind; a file that is there already is left as it is.
    /// </summary>
    private async Task GenerateExamplesAsync(DirectoryInfo directoryInfo)
    {        
        // Each entry is handled on its own, so rerunning with the flag fills in only the example
        // files that were deleted and keeps any that were edited.
        foreach (var (fileName, content) in Examples)
        {
            var filePath = Path.Combine(directoryInfo.FullName, fileName);
            if (File.Exists(filePath))
            {
                AnsiConsole.MarkupLine($"[yellow]{fileName} exists, left as it is[/]");
                continue;
            }

            // Content goes out as UTF-8 without a byte order mark, the default for
            // File.WriteAllTextAsync.
            await File.WriteAllTextAsync(filePath, content);
        }
    }

    /// <summary>
    /// Each entry pairs a file name with its script text, written as a raw string literal opened
    /// with four quotes so the Python triple-quoted docstrings inside need no escaping. The
    /// indentation before the closing quotes is removed from every line, and the blank last line
    /// makes each file end with a newline. The strategy example imports ExampleSma from
    /// example_indicator, so it depends on the indicator file being in the same directory.
    /// </summary>
    private static readonly (string FileName, string Content)[] Examples =
    [
        ("example_indicator.py", """"
            """Example indicator: the simple moving average of its source."""

            from tbapi import indicator, Indicator, Parameter, NumericRange, Source, Plot


            @indicator(display_name="Example SMA")
            class ExampleSma(Indicator):
                period = Parameter(3, group_name="Main", numeric_range=NumericRange(1, 200))
                source = Source()
                average = Plot("SMA")

                def calculate(self, index):
                    # Bars before the first full window keep no value.
                    period = self.period
                    if index + 1 >= period:
                        self.average[index] = sum(self.source[index - k] for k in range(period)) / period

            """"),
        ("example_drawing.py", """"
            """Example drawing: a line between its two points, labelled with the change."""

            import clr
            clr.AddReference("Prilarel.Scripts.Api")
            from Prilarel.Scripts.Api.Models import Color, Point
            from tbapi import drawing, Drawing, Parameter


            @drawing(points_count=2)
            class ExampleTrendLine(Drawing):
                thickness = Parameter(2)

                def on_render(self, context):
                    a, b = self.Points[0], self.Points[1]
                    context.DrawLine(Point(a.X, a.Y), Point(b.X, b.Y), Color.Blue, self.thickness)
                    change = self.ChartScale.GetValueByYCoordinate(b.Y) - self.ChartScale.GetValueByYCoordinate(a.Y)
                    context.DrawText(Point(b.X, b.Y), f"{change:+.2f}", Color.Blue)

            """"),
        ("example_strategy.py", """"
            """Example strategy: long while the close is above its SMA, flat below it."""

            import clr
            clr.AddReference("Prilarel.Scripts.Api")
            from Prilarel.Scripts.Api.Enums import OrderAction
            from tbapi import strategy, Strategy, Parameter

            from example_indicator import ExampleSma


            @strategy
            class ExampleSmaCross(Strategy):
                period = Parameter(2)
                quantity = Parameter(1.0)

                def initialize(self):
                    # Created here, the SMA gets its wrapper from this package; its values are
                    # calculated when read.
                    self.sma = ExampleSma()
                    self.sma.period = self.period

                def on_bar(self, index):
                    close, average = self.Bars.Close[index], self.sma.average[index]
                    if close > average and self.Position.Quantity == 0:
                        self.ExecuteMarketOrder(OrderAction.Buy, self.quantity, comment="above SMA")
                    elif close < average and self.Position.Quantity > 0:
                        self.ClosePosition("below SMA")

                def on_order_update(self, order):
                    self.Print(f"order #{order.Id} {order.Action} is {order.Status}")

            """"),
        ("example_bar_type.py", """"
            """Example bar type: range bars, a new bar once the last one spans range_size."""

            import clr
            clr.AddReference("Prilarel.Scripts.Api")
            from Prilarel.Scripts.Api.Models import Bar
            from tbapi import bar_type, BarType, Parameter


            @bar_type
            class ExampleRangeBars(BarType):
                range_size = Parameter(1.0)

                def on_data_point(self, bar):
                    bars = self.Bars
                    last = bars[bars.Count - 1] if bars.Count > 0 else None
                    if last is None or last.High - last.Low >= self.range_size:
                        self.AddBar(bar)
                    else:
                        self.UpdateBar(Bar(bar.BarId, last.Open, max(last.High, bar.High), min(last.Low, bar.Low), bar.Close, last.Volume + bar.Volume))

            """"),
        ("example_tms.py", """"
            """Example trade management: a stop loss and a take profit for each entry."""

            from tbapi import tms, TradeManagementStrategy, Parameter


            @tms
            class ExampleStopAndTarget(TradeManagementStrategy):
                stop_percent = Parameter(1.0)
                target_percent = Parameter(2.0)

                def on_entry_order(self, order):
                    self.SetStopLossPercent(order, self.stop_percent, "stop loss")
                    self.SetTakeProfitPercent(order, self.target_percent, "take profit")

            """"),
    ];
}
