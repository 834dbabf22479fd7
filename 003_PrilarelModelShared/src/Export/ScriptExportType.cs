/*
 * Scope of a script export: none, the selected scripts, or all of them.
 */
namespace Prilarel.Model.Shared.Export;

public enum ScriptExportType
{
    None = 0,
    Selected = 1,
    All = 2
}
