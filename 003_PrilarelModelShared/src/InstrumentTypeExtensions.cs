/*
 * Says whether an instrument type's prices get split and dividend adjustment.
 */
using global::Prilarel.Core.Enums;

namespace Prilarel.Model.Shared;

public static class InstrumentTypeExtensions
{
	public static bool ShouldAdjustForSplitsAndDividends(this InstrumentType type)
	{
		// The unsigned subtraction tests Equity through MutualFund inclusive in one comparison.
		if (type != InstrumentType.PerpetualContract && (uint)(type - InstrumentType.Equity) > (uint)(InstrumentType.MutualFund - InstrumentType.Equity))
		{
			return false;
		}
		return true;
	}
}
