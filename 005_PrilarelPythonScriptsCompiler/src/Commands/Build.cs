/*
 * Runs the build as a console command: the parsed options go to a PythonScriptBuilder inside a
 * spinner status display, and its result becomes the exit code, 0 on success and 1 on failure with
 * the message printed.
 */
using System.ComponentModel;
using Spectre.Console;
using Spectre.Console.Cli;
using Prilarel.Python.ScriptsCompiler.Settings;

namespace Prilarel.Python.ScriptsCompiler.Commands;

[Description("Build Python Script")]
class Build : AsyncCommand<Build.Settings>
{
    public class Settings : CommandSettings
    {
        [CommandOption("-d|--debug")]
        [Description("Enable debug mode")]
        public bool DebugModeEnabled { get; set; }
        
        [CommandOption("--dev", IsHidden = true)]
        [Description("Enable dev mode")]
        public bool DevModeEnabled { get; set; }

        [CommandOption("-p|--path")]
        [Description("Path to source files")]
        public DirectoryInfo Path { get; set; } = new DirectoryInfo(Directory.GetCurrentDirectory());
        
        [CommandOption("-n|--name")]
        [Description("Script name")]
        public string Name { get; set; } = string.Empty;

        [CommandOption("--port")]
        [Description("Debugger port")]
        public int DebugPort { get; set; } = 5678;
    }

    protected override async Task<int> ExecuteAsync(CommandContext context, Settings settings, CancellationToken cancellationToken)
    {
        AnsiConsole.MarkupLine("[yellow]Building project ...[/]");

        var buildResult = await AnsiConsole.Status()
            .Spinner(Spinner.Known.Dots)
            .StartAsync("Starting ...", async ctx =>
            {
                // The builder is disposed when the lambda returns, after its build has been
                // awaited.
                using var builder = new PythonScriptBuilder();

                return await builder.Build(settings.Path, settings.Name, settings.DevModeEnabled, new DebugSettings(settings.DebugModeEnabled, settings.DebugPort), ctx);
            });

        if (buildResult.IsSuccess)
        {
            AnsiConsole.MarkupLine($"[green]Build completed successfully![/]");
            return 0;
        }

        AnsiConsole.MarkupLine("[red]Failed to build project ...[/]");
        // Escaped because the message may contain square brackets, which Spectre would read as
        // markup; a null message prints an empty red line.
        AnsiConsole.MarkupLine($"[red]{Markup.Escape(buildResult.Message ?? string.Empty)}[/]");
        return 1;
    }
}
