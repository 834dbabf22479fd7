// Stand-in for the trading platform: the console program that loads a user's script assembly (or
// a Python script package zip), reads bars from a CSV file and runs the scripts on them, as the
// platform would.
//
//   Prilarel.Host <scripts.dll|package.zip> <bars.csv> [script type] [--strategy <strategy type>]
//
// --strategy names the strategy an optimization algorithm optimizes (default: the first in the assembly).
using Prilarel.Host;
using Prilarel.Scripts.Api.Bases;
using Python.Runtime;

var positional = new List<string>();
string? strategyName = null;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--strategy" && i + 1 < args.Length)
        strategyName = args[++i];
    else
        positional.Add(args[i]);
}

if (positional.Count is < 2 or > 3)
{
    Console.Error.WriteLine("usage: Prilarel.Host <scripts.dll|package.zip> <bars.csv> [script type] [--strategy <strategy type>]");
    return 2;
}

try
{
    var assembly = ScriptAssemblies.Load(positional[0]);
    var market = new HostMarket(BarCsv.Read(positional[1]));
    var types = ScriptAssemblies.FindScriptTypes(assembly, positional.Count > 2 ? positional[2] : null);
    var strategies = ScriptAssemblies.FindScriptTypes(assembly, strategyName).Where(t => t.IsSubclassOf(typeof(Strategy))).ToList();
    if (strategyName != null && strategies.Count == 0)
        throw new HostException($"'{strategyName}' is not a strategy");
    var runner = new ScriptRunner(market, strategies.FirstOrDefault());

    Console.WriteLine($"{market.Rows.Count} bars of {market.Name}, {market.Rows[0].Time:yyyy-MM-dd HH:mm} to {market.Rows[^1].Time:yyyy-MM-dd HH:mm} UTC");
    foreach (var type in ScriptRunner.InKindOrder(types))
        runner.Run(type);

    // Python's exit functions (debugpy's stoptrace) end the threads scripts started; the engine's
    // own end at process exit skips them and tears down under those threads.
    if (PythonEngine.IsInitialized)
        using (Py.GIL())
            PythonEngine.Exec("import atexit; atexit._run_exitfuncs()");

    return 0;
}
catch (HostException ex)
{
    Console.Error.WriteLine($"error: {ex.Message}");
    return 1;
}
