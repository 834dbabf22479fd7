/*
 * Shared constants for quantity tolerance, sentinel and limit values, resource id bounds, and
 * adapter and setting names.
 */
namespace Prilarel.Model.Shared;

public static class UtilityConstants
{
    public const double QuantityEpsilon = 1e-11;
    public const int DataBarQuoteInit = -123456;
    public const string DataFileTempSuffix = "^Temp_";
    public const int DummyExchangeResourceId = 0;
    /// <summary>
    /// HowToResourceIdMin (3000) and HowToResourceIdMax (3500) bound one id range, which lies below
    /// MaxSystemResourceIdNumber (10000).
    /// </summary>
    public const int HowToResourceIdMax = 3500;
    public const int HowToResourceIdMin = 3000;
    public const int MaxIdenticalConsecutiveTimestamps = 10000;
    public const int MaxPriceDecimals = 10;
    public const int MaxSystemResourceIdNumber = 10000;
    public const int QuantDesktopResourceId = 5007;
    public const int StandardDesktopResourceId = 5006;

    public const int MaxDisplayedTickBarsNumber = 10000;
    public const string RithmicAdapterName = "Rithmic";
    public const string DxFeedAdapterName  = "dxFeed";
    public const string DxFeedUsePasswordAuthSettingName = "UsePasswordAuth";
}
