/*
 * Font weight names listed alphabetically, so their ordinal values do not follow visual heaviness.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum FontWeight
{
    Black,
    Bold,
    DemiBold,
    ExtraBlack,
    ExtraBold,
    ExtraLight,
    Heavy,
    Light,
    Medium,
    Normal,
    Regular,
    SemiBold,
    Thin,
    UltraBlack,
    UltraBold,
    UltraLight
}
