/*
 * Resource permission kinds: Custom is 0 and System is 1.
 */
namespace Prilarel.Model.Shared
{
    public enum ResourcePermissionType
    {
        Custom,
        System,
    }
}
