/*
 * Chooses direction: Load is 0 and Save is 1.
 */
namespace Prilarel.Model.Shared
{
    public enum LoadOrSave
    {
        Load,
        Save,
    }
}
