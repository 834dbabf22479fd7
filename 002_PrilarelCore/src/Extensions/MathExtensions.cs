/*
 * Snaps a double to the nearest, lower or higher multiple. A zero multiple returns the value
 * unchanged.
 */
namespace Prilarel.Core.Extensions;

public static class MathExtensions
{
	public static double RoundToNearestMultiple(this double value, double multiple)
	{
		if (multiple == 0) return value;
		var remainder = value % multiple;
		// A negative value leaves a negative remainder; taken from the multiple below it instead.
		if (remainder < 0) remainder += multiple;

		value -= remainder;
		// Halfway rounds up: 7 with multiple 4 gives 8. For -6 with multiple 4 the remainder is 2,
		// so the result is -4.
		if (remainder >= multiple / 2)
			value += multiple;

		return value;
	}
	
	public static double FloorToNearestMultiple(this double value, double multiple)
	{
		if (multiple == 0) return value;
		var remainder = value % multiple;
		return value - (remainder < 0 ? remainder + multiple : remainder);
	}

	public static double CielToNearestMultiple(this double value, double multiple)
	{
		if (multiple == 0) return value;
		// An exact multiple stays as it is; otherwise one multiple is added to the floor, so 5
		// with 4 gives 8.
		if (value % multiple == 0) return value;

		return value.FloorToNearestMultiple(multiple) + multiple;
	}
}
