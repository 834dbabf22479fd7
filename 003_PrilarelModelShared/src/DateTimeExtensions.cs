/*
 * Adds sub-millisecond arithmetic and calendar-period bounds to DateTime. The microsecond and
 * nanosecond helpers work through 100-nanosecond ticks. With rebuilds a DateTime from chosen
 * parts, and GetStartOfPeriod and GetEndOfPeriod use it to snap a date to the first or last
 * instant of its day, Sunday-based week, month or year.
 */
using System;
using System.Runtime.CompilerServices;

namespace Prilarel.Model.Shared;

public static class DateTimeExtensions
{
	public const int TICKS_PER_MICROSECOND = 10;
	public const int NANOSECONDS_PER_TICK = 100;
	public const long TICKS_PER_MILLISECOND = 10000L;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static DateTime AddMicroseconds(this DateTime self, int microseconds)
	{
		// The value is widened to long before multiplying, so large int inputs do not overflow; 5
		// µs adds 50 ticks.
		return self.AddTicks((long)microseconds * TICKS_PER_MICROSECOND);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static DateTime AddNanoseconds(this DateTime self, int nanoseconds)
	{
		// Math.Round rounds halves to even, so 150 ns and 250 ns both add 2 ticks, and anything
		// under 50 ns adds none.
		return self.AddTicks((long)Math.Round((double)nanoseconds / NANOSECONDS_PER_TICK));
	}

	public static int Microseconds(this DateTime self)
	{
		// The ticks within the current millisecond run from 0 to 9999, and dividing by 10 gives 0
		// to 999; a remainder of 2345 gives 234.
		return (int)Math.Floor(self.Ticks % TICKS_PER_MILLISECOND / (float)TICKS_PER_MICROSECOND);
	}

	public static int Nanoseconds(this DateTime self)
	{
		// Takes the last tick digit times 100, giving 0 to 900 in steps of 100; a remainder of
		// 2345 gives 500.
		return (int)(self.Ticks % TICKS_PER_MILLISECOND % TICKS_PER_MICROSECOND) * NANOSECONDS_PER_TICK;
	}

	public static DateTime GetStartOfPeriod(this DateTime dt, DayPeriod period)
	{
		dt = dt.Date;
		DateTime result;
		switch (period)
		{
		case DayPeriod.Day:
			result = dt;
			break;
		case DayPeriod.Week:
			// (7 + DayOfWeek) % 7 equals DayOfWeek with Sunday as 0, so a Wednesday steps back 3
			// days to Sunday.
			result = dt.AddDays(-((7 + (int)dt.DayOfWeek) % 7));
			break;
		case DayPeriod.Month:
			result = dt.With(day: 1);
			break;
		case DayPeriod.Year:
			result = dt.With(month: 1, day: 1);
			break;
		default:
			throw new ArgumentOutOfRangeException(nameof(period), period, null);
		}
		return result;
	}

	public static DateTime GetEndOfPeriod(this DateTime dt, DayPeriod period)
	{
		// With drops sub-microsecond ticks, so the end instant is 23:59:59.999999, one microsecond
		// before the next day.
		dt = dt.With(hour: 23, minute: 59, second: 59, millisecond: 999, microsecond: 999);
		DateTime result;
		switch (period)
		{
		case DayPeriod.Day:
			result = dt;
			break;
		case DayPeriod.Week:
			// Moves forward to Saturday: Sunday (0) adds 6 days and Saturday (6) adds 0.
			result = dt.AddDays((6 - (int)dt.DayOfWeek + 7) % 7);
			break;
		case DayPeriod.Month:
			result = dt.With(day: DateTime.DaysInMonth(dt.Year, dt.Month));
			break;
		case DayPeriod.Year:
			// January 1 of the next year minus one day is December 31, and the end-of-day time is
			// kept.
			result = dt.With(year: dt.Year + 1, month: 1, day: 1).AddDays(-1.0);
			break;
		default:
			throw new ArgumentOutOfRangeException(nameof(period), period, null);
		}
		return result;
	}

	/// <summary>
	/// Each omitted part is copied from dt. The DateTime constructor validates the result, so day:
	/// 31 in a 30-day month throws ArgumentOutOfRangeException.
	/// </summary>
	public static DateTime With(this DateTime dt, int? year = null, int? month = null, int? day = null, int? hour = null, int? minute = null, int? second = null, int? millisecond = null, int? microsecond = null, DateTimeKind? kind = null)
	{
		return new DateTime(year ?? dt.Year, month ?? dt.Month, day ?? dt.Day, hour ?? dt.Hour, minute ?? dt.Minute, second ?? dt.Second, millisecond ?? dt.Millisecond, microsecond ?? dt.Microsecond, kind ?? dt.Kind);
	}

	public static DateTime ClampTime(DateTime timeStamp, DateTime minTime, DateTime maxTime)
	{
		// Swapping lets the bounds come in either order; DateTime comparison looks at ticks and
		// ignores Kind.
		if (minTime > maxTime)
		{
			(minTime, maxTime) = (maxTime, minTime);
		}
		if (timeStamp < minTime)
		{
			return minTime;
		}
		if (timeStamp > maxTime)
		{
			return maxTime;
		}
		return timeStamp;
	}
}
