/*
 * Resource error kinds from None (0) through script stages to Unknown (6).
 */
namespace Prilarel.Model.Shared
{
    public enum ResourceErrorType
    {
        None,
        ScriptArgumentsMatch,
        ScriptOptimizationArguments,
        ScriptCompilation,
        ScriptInit,
        ScriptRuntime,
        Unknown
    }
}
