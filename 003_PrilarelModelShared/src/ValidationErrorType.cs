/*
 * Validation failure kinds for symbols, optimization scripts and settings, script arguments,
 * compilation, and missing strategies.
 */
namespace Prilarel.Model.Shared
{
    public enum ValidationErrorType
    {
        InvalidSymbolData,
        InvalidMissingSymbols,
        InvalidOptimizationScript,
        InvalidOptimizationSettings,
        InvalidScriptArguments,
        InvalidScriptCompilation,
        InvalidMissingTradingStrategy,
    }
}
