/*
 * Six platform enum kinds, each prefixed C_, numbered 0 to 5.
 */
namespace Prilarel.Model.Shared
{
    public enum PlatformEnumTypes
    {
        C_ActionType,
        C_DashStyle,
        C_MessageType,
        C_Status,
        C_TIF,
        C_PositionStatus
    }
}
