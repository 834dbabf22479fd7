/*
 * Bit flags, one per data kind, so Tick | Day is 5; no member stands for 0.
 */
using System;

namespace Prilarel.Model.Shared
{
    [Flags]
    public enum RawDataRequestType
    {
        Tick = 1 << 0,
        Minute = 1 << 1,
        Day = 1 << 2,
        L1 = 1 << 3,
        L2 = 1 << 4,
        News = 1 << 5,
    }
}
