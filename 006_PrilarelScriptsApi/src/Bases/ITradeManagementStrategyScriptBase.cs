/*
 * Order manager that can be started and stopped and reports whether it is active.
 */
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api.Bases;

public interface ITradeManagementStrategyScriptBase : IOrderManager
{
    bool IsActive { get; }
    void Start();
    void Stop();
}
