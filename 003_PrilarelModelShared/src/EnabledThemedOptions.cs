/*
 * Bit flags for themed features, so CustomRules | Foreground gives 5, a value with no named
 * member.
 */
using System;

namespace Prilarel.Model.Shared
{
    [Flags]
    public enum EnabledThemedOptions
    {
        None = 0,
        CustomRules = 1,
        Background = 2,
        Foreground = 4,
        Colors = 6, // Background + Foreground
        All = 7 // CustomRules + Background + Foreground
    }
}
