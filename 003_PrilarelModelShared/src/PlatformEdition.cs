/*
 * Platform editions: Community 0, Standard 1, Hybrid 2.
 */
namespace Prilarel.Model.Shared
{
    public enum PlatformEdition
    {
        Community,
        Standard,
        Hybrid
    }
}
