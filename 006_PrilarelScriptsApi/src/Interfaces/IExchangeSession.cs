/*
 * One trading session with its start and end in both exchange and UTC time, its durations, and a
 * UTC containment test.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IExchangeSession
{
    DateTime EndExchangeDateTime { get; }
    DateTime EndUtcDateTime { get; }
    int SessionMinutes { get; }
    int SessionSeconds { get; }
    DateTime StartExchangeDateTime { get; }
    DateTime StartUtcDateTime { get; }
    int TotalMinutes { get; }
    bool Contains(DateTime utcDateTime);
}
