using Spectre.Console.Cli;
using Prilarel.Python.ScriptsCompiler.Commands;

var app = new CommandApp();
app.Configure(config =>
{
    config.AddCommand<Init>("init");
    config.AddCommand<Build>("build");
});

// The command's exit code becomes the process exit code.
return await app.RunAsync(args);
