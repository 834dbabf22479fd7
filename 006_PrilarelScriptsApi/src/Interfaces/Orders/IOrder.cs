namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// An order placed through the order manager.
/// </summary>
public interface IOrder
{
}
