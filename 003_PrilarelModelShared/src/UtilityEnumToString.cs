/*
 * Turns enum values into display labels, and maps a few enums to signs, periods or codes. The
 * static constructor runs once before first use. For each enum it asks UtilityUxLabels.GetLabel
 * for the label keyed by a prefix plus the member name, storing it at the member's numeric value.
 * The Convert methods then only index these tables. ToDirection, ToDayPeriod and GetSerializedName
 * compute their results directly.
 */
using System;
using System.Collections.Generic;

namespace Prilarel.Model.Shared;

public static class UtilityEnumToString
{
	/// <summary>
	/// Each label array is filled only by the static constructor and has MAX_ENUM_VALUE slots;
	/// slots for undefined numbers stay null.
	/// </summary>
	private static readonly string[] _actionTypes;

	private static readonly string[] _adjustmentTypes;

	private static readonly string[] _barSourceTypes;

	/// <summary>
	/// This is a dictionary, so BarType values need not fall between 0 and MAX_ENUM_VALUE - 1. It
	/// is not readonly because InitBarType, not the static constructor itself, assigns it.
	/// </summary>
	private static Dictionary<int, string> _barTypes;

	private static readonly string[] _breakdownPeriodsTypes;

	private static readonly string[] _brokerAdapterStatusTypes;

	private static readonly string[] _chartTypes;

	private static readonly string[] _contractTypes;

	private static readonly string[] _dataAdapterStatusTypes;

	private static readonly string[] _dataBoxFieldType;

	private static readonly string[] _directionTypes;

	private static readonly string[] _importTickTypes;

	private static readonly string[] _instrumentTypes;

	private static readonly string[] _logMessageTypes;

	private static readonly string[] _logTypes;

	private static readonly string[] _orderShortTypes;

	private static readonly string[] _orderTypes;

	private static readonly string[] _platformEditionTypes;

	private static readonly string[] _plotStyleTypes;

	private static readonly string[] _portfolioStatusTypes;

	private static readonly string[] _rearmTypes;

	private static readonly string[] _resourceTypes;

	private static readonly string[] _themeViewTypes;

	private static readonly string[] _tickTypes;

	private static readonly string[] _TIFTypes;

	private static readonly string[] _tradeStatusTypes;

	private static readonly string[] _transactionStatusTypes;

	private static readonly string[] _yAxisTypes;

	/// <summary>
	/// This is the length of every label array. A member valued at or above it, or below 0, makes
	/// InitEnumTranslation throw inside the static constructor, which surfaces as
	/// TypeInitializationException on first use.
	/// </summary>
	private static readonly int MAX_ENUM_VALUE = 1000;

	/// <summary>
	/// A label key is the prefix followed by the member name, so prefix "Direction" with member
	/// Long gives "DirectionLong". Several prefixes, such as "BarSource" and "TIF", differ from the
	/// enum's name, and the prefix alone decides the key.
	/// </summary>
	static UtilityEnumToString()
	{
		InitEnumTranslation<AdjustmentType>("AdjustmentType", out _adjustmentTypes);
		InitEnumTranslation<ActionType>("ActionType", out _actionTypes);
		InitEnumTranslation<BarSourceType>("BarSource", out _barSourceTypes);
		InitBarType();
		InitEnumTranslation<BreakdownPeriodType>("BreakdownPeriod", out _breakdownPeriodsTypes);
		InitEnumTranslation<BrokerAdapterStatusType>("BrokerConnectionStatus", out _brokerAdapterStatusTypes);
		InitEnumTranslation<ChartType>("ChartType", out _chartTypes);
		InitEnumTranslation<global::Prilarel.Core.Enums.ContractType>("ContractType", out _contractTypes);
		InitEnumTranslation<DataAdapterStatusType>("DataConnectionStatus", out _dataAdapterStatusTypes);
		InitEnumTranslation<DataBoxFieldType>("DataBox", out _dataBoxFieldType);
		InitEnumTranslation<DirectionType>("Direction", out _directionTypes);
		InitEnumTranslation<PlatformEdition>("PlatformEdition", out _platformEditionTypes);
		InitEnumTranslation<ImportTickType>("ImportTickType", out _importTickTypes);
		InitEnumTranslation<global::Prilarel.Core.Enums.InstrumentType>("InstrumentType", out _instrumentTypes);
		InitEnumTranslation<LogMessageType>("LogMessageType", out _logMessageTypes);
		InitEnumTranslation<LogType>("LogType", out _logTypes);
		InitEnumTranslation<OrderType>("OrderType", out _orderTypes);
		InitEnumTranslation<OrderType>("OrderType", out _orderShortTypes);
		InitEnumTranslation<global::Prilarel.Core.Enums.PlotStyle>("PlotStyle", out _plotStyleTypes);
		InitEnumTranslation<PortfolioStatus>("Portfolio", out _portfolioStatusTypes);
		InitEnumTranslation<RearmType>("RearmType", out _rearmTypes);
		InitEnumTranslation<ResourceType>("ResourceType", out _resourceTypes);
		InitEnumTranslation<ThemeViewType>("ThemeView", out _themeViewTypes);
		InitEnumTranslation<TickType>("TickType", out _tickTypes);
		InitEnumTranslation<TimeInForceType>("TIF", out _TIFTypes);
		InitEnumTranslation<TradeStatusType>("TradeStatus", out _tradeStatusTypes);
		InitEnumTranslation<TransactionStatusType>("Transaction", out _transactionStatusTypes);
		InitEnumTranslation<YAxisType>("YAxis", out _yAxisTypes);
	}

	/// <summary>
	/// Like the other array-backed Convert methods, this returns the label at the numeric value. An
	/// undefined value inside the array gives null, and one outside it throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string ConvertActionType(this ActionType actionType)
	{
		return _actionTypes[(int)actionType];
	}

	public static string ConvertAdjustmentType(this AdjustmentType adjustmentType)
	{
		return _adjustmentTypes[(int)adjustmentType];
	}

	public static string ConvertBarSourceType(this BarSourceType barSourceType)
	{
		return _barSourceTypes[(int)barSourceType];
	}

	/// <summary>
	/// Enum.Parse is case-sensitive and accepts a member name or a numeric string. An unknown name
	/// throws ArgumentException, while an undefined number is returned as that value.
	/// </summary>
	public static BarSourceType ConvertBarSourceType(this string barSourceType)
	{
		return (BarSourceType)Enum.Parse(typeof(BarSourceType), barSourceType);
	}

	/// <summary>
	/// A value with no dictionary entry throws KeyNotFoundException rather than returning null.
	/// </summary>
	public static string ConvertBarType(this BarType barType)
	{
		return _barTypes[(int)barType];
	}

	public static BarType ConvertStringToBarType(this string barType)
	{
		return (BarType)Enum.Parse(typeof(BarType), barType);
	}

	public static string ConvertBreakdownPeriodType(this BreakdownPeriodType breakdownPeriodType)
	{
		return _breakdownPeriodsTypes[(int)breakdownPeriodType];
	}

	/// <summary>
	/// While accounts are not yet initialized, ConnectedAndInitialized is shown as fixed literal
	/// text instead of its table label.
	/// </summary>
	public static string ConvertBrokerAdapterStatusType(this BrokerAdapterStatusType brokerAdapterStatusType, bool accountsInitialized)
	{
		if (brokerAdapterStatusType == BrokerAdapterStatusType.ConnectedAndInitialized && !accountsInitialized)
		{
			return "Importing Accounts";
		}
		return _brokerAdapterStatusTypes[(int)brokerAdapterStatusType];
	}

	public static string ConvertChartType(this ChartType chartType)
	{
		return _chartTypes[(int)chartType];
	}

	public static string ConvertContractType(this global::Prilarel.Core.Enums.ContractType contractType)
	{
		return _contractTypes[(int)contractType];
	}

	public static string ConvertDataAdapterStatusType(this DataAdapterStatusType dataAdapterStatusType)
	{
		return _dataAdapterStatusTypes[(int)dataAdapterStatusType];
	}

	public static string ConvertDataBoxFieldType(this DataBoxFieldType dataBoxFieldType)
	{
		return _dataBoxFieldType[(int)dataBoxFieldType];
	}

	public static string ConvertDirectionType(this DirectionType directionType)
	{
		return _directionTypes[(int)directionType];
	}

	public static string ConvertImportTickType(this ImportTickType importTickType)
	{
		return _importTickTypes[(int)importTickType];
	}

	public static string ConvertInstrumentType(this global::Prilarel.Core.Enums.InstrumentType instrumentType)
	{
		return _instrumentTypes[(int)instrumentType];
	}

	public static string ConvertLogMessageType(this LogMessageType logMessageType)
	{
		return _logMessageTypes[(int)logMessageType];
	}

	public static string ConvertLogType(this LogType logType)
	{
		return _logTypes[(int)logType];
	}

	public static string ConvertOrderShortType(this OrderType orderType)
	{
		return _orderShortTypes[(int)orderType];
	}

	public static string ConvertOrderType(this OrderType orderType)
	{
		return _orderTypes[(int)orderType];
	}

	public static string ConvertPlatformEditionType(this PlatformEdition platformEdition)
	{
		return _platformEditionTypes[(int)platformEdition];
	}

	public static string ConvertPlotStyleType(this global::Prilarel.Core.Enums.PlotStyle plotStyle)
	{
		return _plotStyleTypes[(int)plotStyle];
	}

	public static string ConvertPortfolioStatusType(this PortfolioStatus portfolioStatus)
	{
		return _portfolioStatusTypes[(int)portfolioStatus];
	}

	public static string ConvertRearmType(this RearmType rearmType)
	{
		return _rearmTypes[(int)rearmType];
	}

	public static string ConvertResourceType(this ResourceType resourceType)
	{
		return _resourceTypes[(int)resourceType];
	}

	public static string ConvertThemeViewType(this ThemeViewType themeViewType)
	{
		return _themeViewTypes[(int)themeViewType];
	}

	public static string ConvertTickType(this TickType tickType)
	{
		return _tickTypes[(int)tickType];
	}

	public static string ConvertTIF(this TimeInForceType TIF)
	{
		return _TIFTypes[(int)TIF];
	}

	public static string ConvertTradeStatus(this TradeStatusType tradeStatusType)
	{
		return _tradeStatusTypes[(int)tradeStatusType];
	}

	/// <summary>
	/// The cast is to byte, so only the low eight bits select the slot, giving 0 to 255.
	/// </summary>
	public static string ConvertTransactionStatus(this TransactionStatusType transactionStatusType)
	{
		return _transactionStatusTypes[(byte)transactionStatusType];
	}

	public static string ConvertYAxisType(this YAxisType yAxisType)
	{
		return _yAxisTypes[(int)yAxisType];
	}

	private static void InitBarType()
	{
		_barTypes = new Dictionary<int, string>();
		foreach (BarType value in Enum.GetValues(typeof(BarType)))
		{
			// The key is "BarType" plus the member name, so Day gives "BarTypeDay".
			_barTypes[(int)value] = UtilityUxLabels.GetLabel($"BarType{value}");
		}
	}

	/// <summary>
	/// Allocates a new array and writes one label per defined member at its number; Convert.ToInt32
	/// accepts any underlying enum type.
	/// </summary>
	private static void InitEnumTranslation<T>(string prefix, out string[] container) where T : Enum
	{
		container = new string[MAX_ENUM_VALUE];
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			container[Convert.ToInt32(value)] = UtilityUxLabels.GetLabel($"{prefix}{value}");
		}
	}

	/// <summary>
	/// Buy and BuyToCover give +1, and every other value, undefined ones included, gives -1.
	/// </summary>
	public static int ToDirection(this ActionType actionType)
	{
		if (actionType is ActionType.Buy or ActionType.BuyToCover)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Only Long gives +1; any other value gives -1.
	/// </summary>
	public static int ToDirection(this DirectionType type)
	{
		return type == DirectionType.Long ? 1 : -1;
	}

	/// <summary>
	/// Maps the four calendar bar types to the DayPeriod used by GetStartOfPeriod and
	/// GetEndOfPeriod; any other type throws.
	/// </summary>
	public static DayPeriod ToDayPeriod(this BarType type)
	{
		return type switch
		{
			BarType.Day => DayPeriod.Day, 
			BarType.Week => DayPeriod.Week, 
			BarType.Month => DayPeriod.Month, 
			BarType.Year => DayPeriod.Year, 
			_ => throw new ArgumentOutOfRangeException(nameof(type), type, null), 
		};
	}

	/// <summary>
	/// Listed members map to fixed codes. For other members whose name contains "AdapterData", the
	/// rest of the name is parsed as an int and appended, so AdapterData7 would give
	/// "ADAPTER_DATA_7"; non-numeric text makes int.Parse throw FormatException. Everything else
	/// gives an empty string.
	/// </summary>
	public static string GetSerializedName(this ExtraDataType dataType)
	{
		return dataType switch
		{
			ExtraDataType.FAGroup => "FA_GROUP", 
			ExtraDataType.FAMethod => "FA_METHOD", 
			ExtraDataType.FAProfile => "FA_PROFILE", 
			ExtraDataType.FAPercent => "FA_PERCENT", 
			ExtraDataType.OCAGroup => "OCA_GROUP", 
			ExtraDataType.OCAType => "OCA_TYPE", 
			ExtraDataType.Hidden => "HIDDEN", 
			ExtraDataType.Destination => "DESTINATION", 
			ExtraDataType.VWAPStart => "VWAP_START", 
			ExtraDataType.VWAPEnd => "VWAP_END", 
			ExtraDataType.AllowETH => "ALLOW_ETH", 
			ExtraDataType.Margin => "MARGIN", 
			ExtraDataType.DelayUntilFilled => "DELAY_UNTIL_FILLED", 
			ExtraDataType.SpecialPendingOrderType => "SPECIAL_PENDING_ORDER_TYPE", 
			_ => (!dataType.ToString().Contains("AdapterData")) ? "" : ("ADAPTER_DATA_" + int.Parse(dataType.ToString().Substring("AdapterData".Length, dataType.ToString().Length - "AdapterData".Length))), 
		};
	}
}
