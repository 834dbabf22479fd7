/*
 * Sound cues for connection changes, order and position events, start and stop, plus announcement,
 * logo, news and success.
 */
namespace Prilarel.Model.Shared
{
    public enum PrilarelSoundType
    {
        Announcement,
        Connect,
        Disconnect,
        Logo,
        News,
        OrderCancelled,
        OrderExecuted,
        OrderModified,
        OrderPending,
        OrderSync,
        PositionClosed,
        PositionOpen,
        PositionSync,
        Start,
        Stop,
        Success
    }
}
