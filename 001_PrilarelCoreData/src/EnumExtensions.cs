/*
 * Maps a level-2 side to TickType. Only Bid and Ask map, and any other value throws
 * InvalidCastException.
 */
using System;

namespace Prilarel.Core.Data;

public static class EnumExtensions
{
    public static TickType ToTickType(L2TickType l2TickType)
    {
        return l2TickType switch
        {
            L2TickType.Bid => TickType.Bid,
            L2TickType.Ask => TickType.Ask,
            _              => throw new InvalidCastException("ToTickType")
        };
    }
}
