/*
 * Holds all schedules keyed by string, plus a process-wide Instance set through SetScheduleDb.
 * Encryption and validation are delegated to each schedule. Decrypt goes through
 * JsonSchedule.Decrypt so the special-session aggregate is compiled, whereas Encrypt calls the
 * dictionaries directly.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Model.Shared;

public class ScheduleDB : ICanValidate, ICanEncrypt
{
    public Dictionary<string, JsonSchedule> Schedules { get; set; } = new();
    public long VersionId { get; private set; }
    public static ScheduleDB? Instance { get; private set; }

    public static void SetScheduleDb(ScheduleDB scheduleDB)
    {
        Instance = scheduleDB;
    }

    public void Encrypt(string? key = null)
    {
        foreach (var jsonSchedule in Schedules.Values)
        {
            jsonSchedule.SpecialSessions.Encrypt(key);
        }
    }

    public void Decrypt(string? key = null)
    {
        foreach (var jsonSchedule in Schedules.Values)
        {
            jsonSchedule.Decrypt(key);
        }
    }

    public bool TryGetByExchangeId(int exchangeIdNumber, [NotNullWhen(true)] out JsonSchedule? jsonSchedule)
    {
        // Returns the first schedule, in dictionary enumeration order, whose ExchangeIds contains
        // the number.
        jsonSchedule = Schedules.Values.FirstOrDefault(schedule => schedule.ExchangeIds.Contains(exchangeIdNumber));

        return jsonSchedule is not null;
    }

    public string? Validate()
    {
        foreach (var item in Schedules.Values)
        {
            var validationResult = item.Validate();
            if (validationResult is not null)
                return $"Schedule \"{item.FinID}\" invalid: {validationResult}";
        }

        // Once every schedule passes on its own, a symbol may belong to only one equity schedule;
        // e.g. AAA in schedules X and Y yields "AAA occurs in X and Y".
        var mapped = new Dictionary<string, JsonSchedule>();
        foreach (var item in Schedules.Values.Where(s => s.InstrumentTypes.Contains(Prilarel.Core.Enums.InstrumentType.Equity)))
        {
            foreach (var symbol in item.Symbols ?? [])
            {
                if (!mapped.TryAdd(symbol, item))
                    return $"{symbol} occurs in {mapped[symbol].FinID} and {item.FinID}";
            }
        }

        return null;
    }
}
