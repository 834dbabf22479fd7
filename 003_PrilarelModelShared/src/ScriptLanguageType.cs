/*
 * Script languages with explicit values: CSharp 0, Python 1.
 */
namespace Prilarel.Model.Shared
{
    public enum ScriptLanguageType
    {
        CSharp = 0,
        Python = 1
    }
}
