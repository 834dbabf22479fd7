/*
 * Portfolio engine locations: Workstation is 100 and Cloud is 101.
 */
namespace Prilarel.Model.Shared
{
    public enum PortfolioEngineType
    {
        Workstation = 100,
        Cloud
    }
}
