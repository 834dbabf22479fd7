using global::Prilarel.Core.Enums;

namespace Prilarel.Model.Shared;

public static class InstrumentTypeExtensions
{
	public static bool ShouldAdjustForSplitsAndDividends(this InstrumentType type)
	{
		if (type != InstrumentType.PerpetualContract && (uint)(type - 106) > 2u)
		{
			return false;
		}
		return true;
	}
}
