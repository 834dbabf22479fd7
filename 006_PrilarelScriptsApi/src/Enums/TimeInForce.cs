/*
 * Order lifetime choices; Day is value 0 and the default in the order methods.
 */
namespace Prilarel.Scripts.Api.Enums;

public enum TimeInForce
{
    Day,
    GoodTillCancel,
    FillOrKill,
    ImmediateOrCancel
}
