/*
 * Shared enumerations and one generic delegate type for the model namespace. Most enums number
 * their members by position from zero. Some start at 100, and BarType fixes every value
 * explicitly, so the integer behind a member depends either on its place in the list or on its
 * initializer.
 */
using System;
using System.Threading.Tasks;
using Prilarel.Core;

namespace Prilarel.Model.Shared
{
    /// <summary>
    /// Members take 0 to 17 in listed order, which is alphabetical, so inserting a new statistic in
    /// alphabetical place shifts the integer of every member after it.
    /// </summary>
    public enum AccountStatsType : int
    {
        CAGR,
        Cash,
        EndingEquity,
        Equity,
        ExcessEquity,
        Exposure,
        Loan,
        MarketValue,
        MaxDrawdown,
        MaxDrawdownPercent,
        NetProfit,
        NetProfitPercent,
        RecoveryFactor,
        RiskAdjustedReturn,
        SharpeRatio,
        SortinoRatio,
        StartingEquity,
        UlcerIndex,
    }

    public enum ActionType : int
    {
        /// <summary>
        /// Later members count on from 100: BuyToCover is 101, Sell 102 and SellShort 103.
        /// </summary>
        Buy = 100,
        BuyToCover,
        Sell,
        SellShort,
    }

    /// <summary>
    /// Backed by byte rather than int, so the enum can hold at most 256 distinct values; the ten
    /// members here take 0 to 9.
    /// </summary>
    public enum AddOnType : byte
    {
        Charts,
        DepthOfMarket,
        Orders,
        Positions,
        Strategies,
        Taxes,
        TimeAndSales,
        Trades,
        Transfers,
        Watchlists,
    }

    public enum AdjustmentType : int
    {
        None,
        SplitsAndDividends,
    }

    public enum BackendEnvironmentType : int
    {
        Development,
        Staging,
        Production,
    }

    public enum BarDataMode : int
    {
        RealTime,
        Historical,
    }

    public enum BarSourceType : int
    {
        Ask,
        Bid,
        Trade,
        Minute,
        Day,
        Level2,
    }

    public enum BarType : int
    {
        /// <summary>
        /// Every member has an explicit value, so reordering the list changes nothing. None at
        /// -1000 sits below all others, Day to Year run from 0 down to -3, and Tick to Custom run
        /// from 3601 to 3612.
        /// </summary>
        None = -1000,
        Day = 0,
        Week = -1,
        Month = -2,
        Year = -3,
        Second = 1,
        Minute = 60,
        Level2 = 1000,
        Tick = 3601,
        Range = 3602,
        Volume = 3603,
        Momentum = 3604,
        HeikinAshi = 3605,
        Renko = 3606,
        Kagi = 3607,
        LineBreak = 3608,
        PointAndFigureClose = 3609,
        PointAndFigureHighLow = 3610,
        BidAsk = 3611,
        Custom = 3612
    }

    public enum BreakdownPeriodType : int
    {
        HalfHourOfDay,
        HourOfDay,
        DayOfWeek,
        Daily,
        Weekly,
        Monthly,
        Yearly,
    }

    public enum BrokerAdapterMessageStatusType : int
    {
        Error,
        Info,
        Warning,
    }

    public enum BrokerAdapterOrderStatusType : int
    {
        OrderSubmitted,
        OrderAcknowledged,
        OrderCancelled,
        OrderRejected,
        OrderModified,
    }

    public enum BrokerAdapterStatusType : int
    {
        Connected,
        Connecting,
        Disconnected,
        Disconnecting,
        Error,
        ConnectedAndInitialized,
    }

    public enum BrokerOrderType : int
    {
        CancelOrder,
        ModifyOrder,
        SubmitOrder,
    }

    public enum BrokerageAccountType : int
    {
        Cash,
        Margin,
    }

    public enum CellHistogramAlignment : int
    {
        Left,
        Right
    }

    public enum ChartTimeType : int
    {
        Local,
        Exchange,
    }

    public enum ChartType : int
    {
        /// <summary>
        /// Box is 100 and the rest follow one by one, ending with PointAndFigure at 114.
        /// </summary>
        Box = 100,
        Candlestick,
        CandlestickWithTrend,
        Candlevolume,
        DotOnClose,
        Equivolume,
        HiLo,
        VolumeHistogram,
        HLC,
        Kagi,
        Line,
        Mountain,
        OHLC,
        OpenClose,
        PointAndFigure
    }

    public enum ConditionOperatorType : int
    {
        /// <summary>
        /// CrossOver is 100 and the rest follow one by one, ending with NotEqual at 107.
        /// </summary>
        CrossOver = 100,
        CrossUnder,
        Equal,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        NotEqual,
    }

    /// <summary>
    /// Receives the current content and returns a task yielding the content to use in its place;
    /// the content type is left open.
    /// </summary>
    public delegate Task<TFileContent> CreateOrUpdateValue<TFileContent>(TFileContent current);

    public enum DOMShortcut : int
    {
        AltCtrlLeftButton,
        AltLeftButton,
        CtrlLeftButton,
        LeftButton,
    }

    public enum DataAdapterRequestStatusType : int
    {
        Cancelled,
        Complete,
        Error,
        Exporting,
        Idle,
        Importing,
        Warning,
    }

    public enum DataAdapterStatusType : int
    {
        Connected,
        Connecting,
        Disconnected,
        Disconnecting,
        Error,
    }

    public enum DataBoxFieldType : int
    {
        /// <summary>
        /// Numbered from 100 by position: AskSize 101, BarType 102, and so on up to Symbol at 119.
        /// </summary>
        Ask = 100,
        AskSize,
        BarType,
        Bid,
        BidSize,
        Close,
        DataSource,
        EndDate,
        EndTime,
        Exchange,
        High,
        Last,
        LastSize,
        Low,
        NetChange,
        NetChangePercent,
        Open,
        StartDate,
        StartTime,
        Symbol,
        /// <summary>
        /// Pinned to 121, so 120 is unused and Volume, OpenInterest and BarIndex become 122 to 124.
        /// Adding two members above Symbol would push Symbol to 121 as well, a duplicate value C#
        /// accepts without error.
        /// </summary>
        TradingHours = 121,
        Volume,
        OpenInterest,
        BarIndex
    }

    public enum DataBoxPosition : int
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }

    public enum DataPermissions : int
    {
        /// <summary>
        /// The three members take 100, 101 and 102.
        /// </summary>
        US_HistoricalEquitiesTicks = 100,
        US_HistoricalEquitiesMinutes,
        US_HistoricalEquitiesDays,
    }

    /// <summary>
    /// The section id on the enum and the item id on each member together name a display string; an
    /// item id can differ from the member name, as with Never.
    /// </summary>
    [DisplayStringSectionId("PortfolioAccountWizard")]
    public enum DataSourceScriptTrigger : int
    {
        [DisplayStringItemId("OnBarClose")]
        OnBarClose,
        [DisplayStringItemId("OnBarUpdate")]
        OnBarUpdate,
        [DisplayStringItemId("NeverOption")]
        Never,
    }

    public enum DayPeriod : int
    {
        Day,
        Week,
        Month,
        Year,
    }

    public enum DirectionType : int
    {
        /// <summary>
        /// Long is 100 and Short 101, so neither member equals the zero default of the enum type.
        /// </summary>
        Long = 100,
        Short
    }

    public enum DistributionType : int
    {
        Profit,
        MAE,
        MFE,
    }

    public enum DxFeedAccountType : int
    {
        StaffDelayed,
        StaffRealtime,
        DemoDelayed,
        ProLive,
        NonProLive
    }
}
