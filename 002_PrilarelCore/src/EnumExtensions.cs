/*
 * Converts between NullableBool and bool?, and lists the single-bit members that are set in a
 * flags enum value.
 */
namespace Prilarel.Core;

public static class EnumExtensions
{
	public static bool? ToNullable(this NullableBool nullableBool)
	{
		switch (nullableBool)
		{
			case NullableBool.Null:     return null;
			case NullableBool.True:     return true;
			case NullableBool.False:    return false;
			// Values outside the three named members, such as a cast integer, throw.
			default:                    throw new NotSupportedException();
		}
	}

	public static NullableBool FromNullable(bool? nullableBool) => nullableBool switch
	{
		null    => NullableBool.Null,
		true    => NullableBool.True,
		false   => NullableBool.False
	};
	
	public static IEnumerable<TEnum> GetFlags<TEnum>(this TEnum value)
		where TEnum : struct, Enum
	{
		var longValue = Convert.ToInt64(value);
		var seen      = new HashSet<long>();

		foreach (var flag in Enum.GetValues<TEnum>())
		{
			var flagValue = Convert.ToInt64(flag);

			if (flagValue == 0)
				continue; // Skip "None"

			// Only power-of-two members count, because x & (x - 1) is zero only for them. For a
			// value of 5, members 1 and 4 are yielded, while a member worth 5 is not. The seen set
			// keeps members that share a value from being yielded twice.
			if ((flagValue & (flagValue - 1)) != 0)
				continue; // Not a pure flag

			if ((longValue & flagValue) == flagValue && seen.Add(flagValue))
				yield return flag;
		}
	}
}
