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
        // A missing directory is reported, not created; nothing is written and the exit code is 1.
        if (!directoryInfo.Exists)
        {
            AnsiConsole.MarkupLine($"[red]Failed to initialize project ...[/]");
            AnsiConsole.MarkupLine($"[red]Error: Directory {directoryInfo?.FullName} does not exist.[/]");
            return 1;
        }
        
        await GeneratePackageConfigAsync(directoryInfo);

        // Examples are optional and are generated after the config file.
        if (settings.ExamplesEnabled)
        {
            await GenerateExamplesAsync(directoryInfo);
        }
        
        return 0;
    }
    
    private async Task GeneratePackageConfigAsync(FileSystemInfo directoryInfo)
    {                
        var content = Toml.FromModel(new PythonPackageConfig() { Name = directoryInfo.Name, Version = "1.0.0.0" });
        // WriteAllTextAsync replaces an existing package.config.toml without asking.
        await File.WriteAllTextAsync(Path.Combine(directoryInfo.FullName, "package.config.toml"), content);
    }
    
    private async Task GenerateExamplesAsync(DirectoryInfo directoryInfo)
    {        
        await Task.Delay(TimeSpan.FromSeconds(1));
    }
}
