using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

public abstract class CommissionSimulator : Script
{
    /// <summary>
    /// The symbol may be null; implementations must handle that case.
    /// </summary>
    public abstract double Calculate(Symbol? symbolInfo, double fillQuantity, double fillPrice, bool isFirstFill);
}
