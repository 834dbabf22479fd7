/*
 * Extra order data keys, numbered explicitly from 100 upward, so reordering members doesn't change
 * their values.
 */
namespace Prilarel.Model.Shared
{
    public enum ExtraDataType
    {
        FAProfile = 100,
        FAGroup = 101,
        FAMethod = 102,
        FAPercent = 103,
        OCAGroup = 104,
        OCAType = 105,
        Hidden = 106,
        Destination = 107,
        VWAPStart = 108,
        VWAPEnd = 109,
        AllowETH = 110,
        AdapterData1 = 111,
        AdapterData2 = 112,
        AdapterData3 = 113,
        Margin = 114,
        DelayUntilFilled = 115,
        AdapterData4 = 116,
        AdapterData5 = 117,
        AdapterData6 = 118,
        /// <summary>
        /// AdapterData7 is set to 120 while SpecialPendingOrderType, listed after it, keeps 119, so
        /// both values stay distinct.
        /// </summary>
        AdapterData7 = 120,
        SpecialPendingOrderType = 119
    }
}
