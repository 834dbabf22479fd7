/*
 * Describes a trading schedule for a group of instruments and checks it for consistency.
 * JsonSchedule holds identifiers, weekly sessions keyed by session type, and date-keyed special
 * sessions kept in a PartiallyEncryptedDictionary. Validate reports the first broken rule as a
 * message, or null when all pass. Decrypt restores the special sessions and then compiles their
 * aggregate. JsonSession turns a weekday-and-time pair into a sortable number so that overlapping
 * sessions can be detected.
 */
#nullable enable

using Newtonsoft.Json;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Prilarel.Core.Enums;

namespace Prilarel.Model.Shared;

public class JsonSchedule : ICanValidate, ICanEncrypt
{
    public string? FinID { get; set; } = null;
    public string? TimeZone { get; set; } = null;
    public List<int> ExchangeIds { get; set; } = [];

    [JsonProperty("Symbols")]
    public List<string>? Symbols { get; set; }

    [JsonProperty("MIC")]
    public string? ExchangeMic { get; set; }

    [JsonProperty("InstrumentTypes")]
    [InlineObject]
    public InstrumentType[] InstrumentTypes { get; set; } = [];

    [JsonProperty("Hours")]
    public Dictionary<SessionType, List<JsonSession>> Sessions { get; set; } = new();

    public PartiallyEncryptedDictionary<DateTime, JsonSpecialSession> SpecialSessions { get; set; } = new();

    public string? Validate()
    {
        if (InstrumentTypes.Length < 1)
            return "no instrument types";

        // A list holding exactly one OptionSpread is exempt from the MIC rule and instead needs at
        // least one exchange ID.
        if (InstrumentTypes is not [InstrumentType.OptionSpread] && string.IsNullOrWhiteSpace(ExchangeMic))
            return "MIC not set";

        if (InstrumentTypes is [InstrumentType.OptionSpread] && ExchangeIds.Count == 0)
            return "exchange ID not set";

        if (Symbols is not null && Symbols.Distinct().Count() != Symbols.Count)
            return "duplicate symbols";

        foreach ((var sessionType, var jsonSessions) in Sessions)
        {
            // Sessions are sorted by end, then start. A session starting before the previous one
            // ends counts as overlap, while one starting exactly where the previous ended is
            // allowed. E.g. Mon 09:00-17:00 (10900-11700) and Mon 16:00-20:00 (11600-12000): 11700
            // > 11600, so they overlap.
            var sessions = jsonSessions.Select(s => s.ToValueRange()).OrderBy(i => i.Max).ThenBy(i => i.Min).ToArray();
            for (var i = 1; i < sessions.Length; i++)
            {
                if (sessions[i - 1].Max > sessions[i].Min)
                {
                    return $"{sessionType} sessions overlapping!";
                }
            }
        }

        return null;
    }

    public void Encrypt(string? key = null)
    {
        SpecialSessions.Encrypt(key);
    }

    public void Decrypt(string? key = null)
    {
        SpecialSessions.Decrypt(key);

        // Runs after decryption so the aggregate is built from the decrypted entries.
        SpecialSessions.CompileAggregate();
    }

    public ValueRange<DateTime>? GetSpecialSession(DateTime date)
    {
        if (!SpecialSessions.TryGet(date, out var jsonSpecialSession))
            return null;

        // Returns null when the date has no entry and Empty when the entry has no start time.
        // Otherwise it returns a range from date plus start time to date plus end time; EndTime is
        // taken to be set whenever StartTime is.
        return jsonSpecialSession.StartTime is null ? ValueRange<DateTime>.Empty : new ValueRange<DateTime>(new DateTime(date.Ticks + jsonSpecialSession.StartTime.Value.Ticks), new DateTime(date.Ticks + jsonSpecialSession.EndTime!.Value.Ticks));
    }
}

[InlineObject]
public record JsonSession
{
    [JsonProperty("SD")]
    [DefaultValue("")]
    public DayOfWeek StartDayOfWeek { get; set; }

    [JsonProperty("ST")]
    [DefaultValue("")]
    public TimeOnly StartTimeOfDay { get; set; }

    [JsonProperty("ED")]
    [DefaultValue("")]
    public DayOfWeek EndDayOfWeek { get; set; }

    [JsonProperty("ET")]
    [DefaultValue("")]
    public TimeOnly EndTimeOfDay { get; set; }

    /// <summary>
    /// Counts days from start to end across the week's end: Friday (5) to Monday (1) gives
    /// (6-5+1)+1 = 3.
    /// </summary>
    public int Days => StartDayOfWeek <= EndDayOfWeek
            ? EndDayOfWeek - StartDayOfWeek
            : (6 - (int)StartDayOfWeek + 1) + (int)EndDayOfWeek;

    public bool IsOpen => StartTimeOfDay != EndTimeOfDay || StartDayOfWeek != EndDayOfWeek;

    /// <summary>
    /// Encodes day, hour and minute as digits, e.g. Tuesday 09:30 → 2*10000+930 = 20930, so values
    /// compare in week order starting from Sunday.
    /// </summary>
    public static long GetComparisonValue(DayOfWeek dayOfWeek, TimeOnly time) => (int)dayOfWeek * 10000
            + time.Hour * 100 + time.Minute;

    public ValueRange<long> ToValueRange() => new(GetComparisonValue(StartDayOfWeek, StartTimeOfDay), GetComparisonValue(EndDayOfWeek, EndTimeOfDay));

    public bool Covers(DateTime dateTime) => new ValueRange<int>((int)StartDayOfWeek, (int)EndDayOfWeek).Contains((int)dateTime.DayOfWeek, true);
}

[InlineObject]
public record JsonSpecialSession
{
    [JsonProperty("Name")]
    public string? HolidayName { get; set; } = null!;

    [JsonProperty("ST")]
    public TimeOnly? StartTime { get; set; }

    [JsonProperty("ET")]
    public TimeOnly? EndTime { get; set; }
}
