namespace Prilarel.Core.Enums;

// Values stay within 0..999: UtilityEnumToString indexes a 1000-slot table by value.

/// <summary>
/// Equity and the two other members valued 106 to 108 are adjusted for splits and dividends.
/// </summary>
public enum InstrumentType
{
	PerpetualContract  = 100,
	OptionSpread       = 105,
	Equity             = 106,
	ExchangeTradedFund = 107,
	MutualFund         = 108
}

public enum ContractType
{
	Perpetual
}

public enum PlotStyle
{
	Line
}

public enum LineStyle
{
	Solid
}

public enum PutOrCall
{
	Put,
	Call
}

public enum Exchange
{
}
