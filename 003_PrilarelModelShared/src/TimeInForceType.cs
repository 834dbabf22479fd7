namespace Prilarel.Model.Shared
{
    /// <summary>
    /// Values start at 100, so DAY through IOC are 100 to 103; renumbering changes every stored
    /// value.
    /// </summary>
    public enum TimeInForceType //Change these again at your own risk
    {
        DAY = 100,
        FOK,
        GTC,
        IOC,
    }
}
