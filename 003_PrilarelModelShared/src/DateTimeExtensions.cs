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
		return self.AddTicks(microseconds * 10L);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static DateTime AddNanoseconds(this DateTime self, int nanoseconds)
	{
		return self.AddTicks((long)Math.Round((double)nanoseconds / 100.0));
	}

	public static int Microseconds(this DateTime self)
	{
		return (int)Math.Floor(self.Ticks % 10000 / 10f);
	}

	public static int Nanoseconds(this DateTime self)
	{
		return (int)(self.Ticks % 10000 % 10) * 100;
	}

	public static DateTime GetStartOfPeriod(this DateTime dt, DayPeriod period)
	{
		dt = dt.Date;
		DateTime x;
		switch (period)
		{
		case DayPeriod.Day:
			x = dt;
			break;
		case DayPeriod.Week:
			x = dt.AddDays(-((7 + (int)dt.DayOfWeek) % 7));
			break;
		case DayPeriod.Month:
			x = dt.With(day: 1);
			break;
		case DayPeriod.Year:
			x = dt.With(month: 1, day: 1);
			break;
		default:
			throw new ArgumentOutOfRangeException("period", period, null);
		}
		return x;
	}

	public static DateTime GetEndOfPeriod(this DateTime dt, DayPeriod period)
	{
		dt = dt.With(hour: 23, minute: 59, second: 59, millisecond: 999, microsecond: 999);
		DateTime result;
		switch (period)
		{
		case DayPeriod.Day:
			result = dt;
			break;
		case DayPeriod.Week:
			result = dt.AddDays((6 - (int)dt.DayOfWeek + 7) % 7);
			break;
		case DayPeriod.Month:
			result = dt.With(day: DateTime.DaysInMonth(dt.Year, dt.Month));
			break;
		case DayPeriod.Year:
			result = dt.With(year: dt.Year + 1, month: 1, day: 1).AddDays(-1.0);
			break;
		default:
			throw new ArgumentOutOfRangeException("period", period, null);
		}
		return result;
	}

	public static DateTime With(this DateTime dt, int? year = null, int? month = null, int? day = null, int? hour = null, int? minute = null, int? second = null, int? millisecond = null, int? microsecond = null, DateTimeKind? kind = null)
	{
		int valueOrDefault = (year ?? dt.Year);
		int valueOrDefault2 = (month ?? dt.Month);
		int valueOrDefault3 = (day ?? dt.Day);
		int valueOrDefault4 = (hour ?? dt.Hour);
		int valueOrDefault5 = (minute ?? dt.Minute);
		int valueOrDefault6 = (second ?? dt.Second);
		int valueOrDefault7 = (millisecond ?? dt.Millisecond);
		int valueOrDefault8 = (microsecond ?? dt.Microsecond);
		DateTimeKind valueOrDefault9 = (kind ?? dt.Kind);
		return new DateTime(valueOrDefault, valueOrDefault2, valueOrDefault3, valueOrDefault4, valueOrDefault5, valueOrDefault6, valueOrDefault7, valueOrDefault8, valueOrDefault9);
	}

	public static DateTime ClampTime(DateTime timeStamp, DateTime minTime, DateTime maxTime)
	{
		if (minTime > maxTime)
		{
			DateTime dateTime = minTime;
			minTime = maxTime;
			maxTime = dateTime;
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
