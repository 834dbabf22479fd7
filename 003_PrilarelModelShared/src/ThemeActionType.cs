/*
 * Actions a theme rule can take, from alerts and messages to coloring and font changes.
 */
namespace Prilarel.Model.Shared
{
    public enum ThemeActionType
    {
        AlertScript,
        ColorCell,
        ColorRow,
        Email,
        Message,
        RemoveRow,
        Sound,
        ModifyCellFont,
        ModifyRowFont,
    }
}
