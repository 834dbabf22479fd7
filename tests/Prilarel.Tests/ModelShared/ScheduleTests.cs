/*
 * Tests the schedule model: ValueRange comparison, where a minimum above the maximum wraps past
 * the end, plus range intersection and union, sessions decoded from compact day and HHMM fields,
 * schedule validation messages, and special sessions that survive an encrypt, serialize,
 * deserialize and decrypt round trip. All JSON goes through Settings so that the TimeOnly fields
 * are converted.
 */
using Newtonsoft.Json;
using Prilarel.Core.Enums;
using Prilarel.Model.Shared;

namespace Prilarel.Tests.ModelShared;

public class ScheduleTests
{
	/// <summary>
	/// The converter reads compact integers such as 930 as TimeOnly 9:30.
	/// </summary>
	private static readonly JsonSerializerSettings Settings = new() { Converters = [new TimeOnlyConverter()] };

	/// <summary>
	/// Rows: in 2..8, the bound 2 is inside only when inclusive and is otherwise below (-1), and 9
	/// is above (1). In the wrapped 22..2, 23 and 1 are inside, while 10 and the exclusive bounds
	/// report -1.
	/// </summary>
	[Theory]
	[InlineData(2, 8, 2, true, 0)]
	[InlineData(2, 8, 2, false, -1)]
	[InlineData(2, 8, 8, false, 1)]
	[InlineData(2, 8, 5, false, 0)]
	[InlineData(2, 8, 9, true, 1)]
	[InlineData(22, 2, 23, false, 0)]
	[InlineData(22, 2, 1, false, 0)]
	[InlineData(22, 2, 2, true, 0)]
	[InlineData(22, 2, 2, false, -1)]
	[InlineData(22, 2, 22, false, -1)]
	[InlineData(22, 2, 10, true, -1)]
	public void CompareToRange_PlainAndWrapped(int min, int max, int value, bool inclusive, int expected)
	{
		var range = new ValueRange<int>(min, max);

		Assert.Equal(expected, value.CompareToRange(range, inclusive));
		// Contains must agree with CompareToRange returning 0.
		Assert.Equal(expected == 0, range.Contains(value, inclusive));
	}

	/// <summary>
	/// Rows: disjoint ranges intersect to the empty range, printed 0 - 0, and the union keeps both.
	/// A range inside another still unions to both unmerged. A wrapped range, as in 22 - 2 with 0 -
	/// 5, meets to 0 - 2 and joins to 22 - 5.
	/// </summary>
	[Theory]
	[InlineData(2, 8, 5, 10, "5 - 8", "2 - 10")]
	[InlineData(20, 2, 22, 4, "22 - 2", "20 - 4")]
	[InlineData(2, 4, 6, 8, "0 - 0", "2 - 4|6 - 8")]
	[InlineData(3, 5, 2, 8, "3 - 5", "3 - 5|2 - 8")]
	[InlineData(3, 5, 3, 5, "3 - 5", "3 - 5")]
	[InlineData(22, 2, 0, 5, "0 - 2", "22 - 5")]
	[InlineData(22, 2, 20, 24, "22 - 24", "20 - 2")]
	[InlineData(2, 8, 10, 5, "2 - 5", "10 - 8")]
	public void IntersectAndUnion(int min1, int max1, int min2, int max2, string intersection, string union)
	{
		ValueRange<int> first = new(min1, max1), second = new(min2, max2);

		Assert.Equal(intersection, string.Join("|", first.Intersect(second).Select(range => range.ToString())));
		Assert.Equal(union, string.Join("|", first.Union(second).Select(range => range.ToString())));
	}

	/// <summary>
	/// Rows: SD and ED are DayOfWeek numbers, so 5 to 1 runs from Friday over the weekend to Monday
	/// and covers Sunday and Monday but not Wednesday.
	/// </summary>
	[Theory]
	[InlineData(5, 1, DayOfWeek.Sunday, true)]
	[InlineData(5, 1, DayOfWeek.Monday, true)]
	[InlineData(5, 1, DayOfWeek.Wednesday, false)]
	[InlineData(1, 5, DayOfWeek.Wednesday, true)]
	[InlineData(1, 5, DayOfWeek.Saturday, false)]
	public void Session_CoversDaysWithWrapping(int start, int end, DayOfWeek day, bool covered)
	{
		var session = JsonConvert.DeserializeObject<JsonSession>($"{{\"SD\":{start},\"ST\":930,\"ED\":{end},\"ET\":1600}}", Settings)!;

		Assert.Equal(new TimeOnly(9, 30), session.StartTimeOfDay);
		// The base date is a Sunday, so adding the DayOfWeek number lands on that weekday.
		Assert.Equal(covered, session.Covers(new DateTime(2024, 1, 7).AddDays((int)day)));
	}

	/// <summary>
	/// Rows: Validate returns null when valid, else a message. Type 106 needs a MIC and 105 needs
	/// exchange IDs. Duplicate symbols fail, and a session starting at 1559 overlaps one ending at
	/// 1600, while a start of exactly 1600 does not.
	/// </summary>
	[Theory]
	[InlineData("\"MIC\":\"XNYS\",\"InstrumentTypes\":[106]", null)]
	[InlineData("\"MIC\":\"XNYS\",\"InstrumentTypes\":[]", "no instrument types")]
	[InlineData("\"InstrumentTypes\":[106]", "MIC not set")]
	[InlineData("\"InstrumentTypes\":[105],\"ExchangeIds\":[4]", null)]
	[InlineData("\"InstrumentTypes\":[105]", "exchange ID not set")]
	[InlineData("\"MIC\":\"X\",\"InstrumentTypes\":[106],\"Symbols\":[\"A\",\"A\"]", "duplicate symbols")]
	[InlineData("\"MIC\":\"X\",\"InstrumentTypes\":[106],\"Hours\":{\"RTH\":[{\"SD\":1,\"ST\":930,\"ED\":1,\"ET\":1600},{\"SD\":1,\"ST\":1559,\"ED\":1,\"ET\":1700}]}", "RTH sessions overlapping!")]
	[InlineData("\"MIC\":\"X\",\"InstrumentTypes\":[106],\"Hours\":{\"RTH\":[{\"SD\":1,\"ST\":930,\"ED\":1,\"ET\":1600},{\"SD\":1,\"ST\":1600,\"ED\":1,\"ET\":1700}]}", null)]
	public void Schedule_Validate(string fields, string? error)
	{
		Assert.Equal(error, JsonConvert.DeserializeObject<JsonSchedule>($"{{{fields}}}", Settings)!.Validate());
	}

	[Fact]
	public void SpecialSessions_SurviveEncryptionAndJson()
	{
		var holiday = new DateTime(2024, 12, 24);
		var closed = new DateTime(2024, 12, 25);
		var schedule = new JsonSchedule { ExchangeMic = "XNYS", InstrumentTypes = [InstrumentType.Equity] };
		// One session goes into the encrypted items and the other into the exposed items, so both
		// storage paths are covered.
		schedule.SpecialSessions.EncryptedItems[holiday] = new JsonSpecialSession { StartTime = new TimeOnly(9, 30), EndTime = new TimeOnly(13, 0) };
		schedule.SpecialSessions.ExposedItems[closed] = new JsonSpecialSession { HolidayName = "Christmas" };
		var db = new ScheduleDB { Schedules = { ["NYSE"] = schedule } };

		// Encrypting before serialising keeps the encrypted session's times out of the plain JSON,
		// which the missing ET value confirms.
		db.Encrypt();
		var json = JsonConvert.SerializeObject(db, Settings);
		var read = JsonConvert.DeserializeObject<ScheduleDB>(json, Settings)!;
		var readSchedule = read.Schedules["NYSE"];
		// Until Decrypt runs, looking up the encrypted day throws.
		Assert.Throws<Exception>(() => readSchedule.GetSpecialSession(holiday));
		read.Decrypt();

		Assert.DoesNotContain("\"ET\":1300", json);
		// The times become offsets on that day: 9.5 hours is 9:30 and 13 hours is 13:00.
		Assert.Equal(new ValueRange<DateTime>(holiday.AddHours(9.5), holiday.AddHours(13)), readSchedule.GetSpecialSession(holiday));
		// A session with only a holiday name and no times is an empty range, meaning closed, while
		// a day with no entry gives null.
		Assert.True(readSchedule.GetSpecialSession(closed)!.IsEmpty);
		Assert.Null(readSchedule.GetSpecialSession(holiday.AddDays(-1)));
		Assert.Null(read.Validate());
	}
}
