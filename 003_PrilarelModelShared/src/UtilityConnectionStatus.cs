/*
 * Keeps process-wide connected flags per connection id, with broker and data links tracked in
 * separate concurrent dictionaries that nothing here ever removes entries from.
 */
using System.Collections.Concurrent;

namespace Prilarel.Model.Shared;

public class UtilityConnectionStatus
{
    private static readonly ConcurrentDictionary<int, bool> _brokerConnectionStateByResourceId = new();
    private static readonly ConcurrentDictionary<int, bool> _dataConnectionStateByResourceId = new();

    /// <summary>
    /// An id that was never set reports false; SetBrokerStatus and SetDataStatus add the id or
    /// overwrite its previous value.
    /// </summary>
    public static bool IsBrokerConnected(int connectionId) => _brokerConnectionStateByResourceId.ContainsKey(connectionId) && _brokerConnectionStateByResourceId[connectionId];

    public static bool IsDataConnected(int connectionId) => _dataConnectionStateByResourceId.ContainsKey(connectionId) && _dataConnectionStateByResourceId[connectionId];

    public static void SetBrokerStatus(int connectionId, bool isConnected) => _brokerConnectionStateByResourceId[connectionId] = isConnected;

    public static void SetDataStatus(int connectionId, bool isConnected) => _dataConnectionStateByResourceId[connectionId] = isConnected;

}
