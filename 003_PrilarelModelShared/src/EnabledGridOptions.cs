/*
 * Bit flags choosing which grid features are on; GroupingAndFiltering (3) is Grouping | Filtering.
 */
using System;

namespace Prilarel.Model.Shared;

[Flags]
public enum EnabledGridOptions
{
    None = 0,
    Grouping = 1,
    Filtering = 2,
    CustomSections = 4,
    GroupingAndFiltering = 3
}
