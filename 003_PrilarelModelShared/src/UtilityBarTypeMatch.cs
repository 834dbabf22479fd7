/*
 * Stateless extension methods that translate between the charting enums and check that they fit
 * together. One group supplies defaults: the data request for a bar source, and the bar size, bar
 * source, chart style and loading timeframe for a bar type. Another group checks which bar types a
 * data source can build, which chart styles can draw a bar type, and which bar types are
 * supported. FormatBarSize turns the packed numeric sizes that DefaultBarSize returns for Kagi,
 * LineBreak and point-and-figure bars into readable text. Nothing is shared between calls, so the
 * methods can be called in any order.
 */
using System;
using PrilarelApi = Prilarel.Scripts.Api.Models;

namespace Prilarel.Model.Shared
{
    public static class UtilityBarTypeMatch
    {
        /// <summary>
        /// Only Minute and Day sources get their own request kind; Trade, Bid, Ask, Level2 and any
        /// other source all request tick data.
        /// </summary>
        public static RawDataRequestType GetRequestType(this BarSourceType sourceBarType)
        {
            return sourceBarType switch
            {
                BarSourceType.Minute => RawDataRequestType.Minute,
                BarSourceType.Day => RawDataRequestType.Day,
                _ => RawDataRequestType.Tick
            };
        }

        /// <summary>
        /// Same mapping as the overload above, for the script API's BarPeriod.SourceType, so both
        /// enums produce the same request kinds.
        /// </summary>
        public static RawDataRequestType GetRequestType(this PrilarelApi.BarPeriod.SourceType sourceBarType)
        {
            return sourceBarType switch
            {
                PrilarelApi.BarPeriod.SourceType.Minute => RawDataRequestType.Minute,
                PrilarelApi.BarPeriod.SourceType.Day => RawDataRequestType.Day,
                _ => RawDataRequestType.Tick
            };
        }

        /// <summary>
        /// Picks a starting bar size from one of three tables chosen by the data source; any source
        /// outside the tick, minute and day groups gets 1 regardless of bar type.
        /// </summary>
        public static double DefaultBarSize(this BarType barType, BarSourceType barSourceType)
        {
            // Trade, Bid and Ask share one table. Its packed entries read through FormatBarSize as
            // follows: Kagi 150002000 gives 150, 2 and 0, so "150x2x0"; point-and-figure 150002003
            // gives box 150 and scale 2, so "150x2".
            if (barSourceType is BarSourceType.Trade or BarSourceType.Bid or BarSourceType.Ask)
            {
                //default values when data source is tick
                return barType switch
                {
                    BarType.Year => 1,
                    BarType.Month => 1,
                    BarType.Week => 1,
                    BarType.Day => 1,
                    BarType.Second => 30,
                    BarType.Minute => 1,
                    BarType.BidAsk => 1,
                    BarType.Custom => 1,
                    BarType.HeikinAshi => 1,
                    BarType.Kagi => 150002000, //default=ATR(14), scale=0
                    BarType.Level2 => 1,
                    BarType.LineBreak => 150003000,//default=3, scale=0
                    BarType.Momentum => 4,
                    BarType.PointAndFigureClose => 150002003, //default=ATR(14), scale=3
                    BarType.PointAndFigureHighLow => 150002003, //default=ATR(14), scale=3
                    BarType.Range => 4,
                    BarType.Renko => 2,
                    BarType.Tick => 10,
                    BarType.Volume => 1000,
                    _ => 1,
                };
            }
            else if (barSourceType == BarSourceType.Minute)
            {
                //default values when data source is minute
                return barType switch
                {
                    BarType.Year => 1,
                    BarType.Month => 1,
                    BarType.Week => 1,
                    BarType.Day => 1,
                    BarType.Second => 30,
                    BarType.Minute => 1,
                    BarType.BidAsk => 1,
                    BarType.Custom => 1,
                    BarType.HeikinAshi => 1,
                    BarType.Kagi => 1002000, //default=ATR(14), scale=0
                    BarType.Level2 => 1,
                    BarType.LineBreak => 1003000,//default=3, scale=0
                    BarType.Momentum => 4,
                    BarType.PointAndFigureClose => 1002003, //default=ATR(14), scale=3
                    BarType.PointAndFigureHighLow => 1002003, //default=ATR(14), scale=3
                    BarType.Range => 4,
                    BarType.Renko => 2,
                    BarType.Tick => 150,
                    BarType.Volume => 10000,
                    _ => 1,
                };
            }
            else if (barSourceType == BarSourceType.Day)
            {
                //default values when data source is day
                return barType switch
                {
                    BarType.Year => 1,
                    BarType.Month => 1,
                    BarType.Week => 1,
                    BarType.Day => 1,
                    BarType.Second => 0,
                    BarType.Minute => 0,
                    BarType.BidAsk => 0,
                    BarType.Custom => 1,
                    BarType.HeikinAshi => 1,
                    BarType.Kagi => 1002000, //default=ATR(14), scale=0
                    BarType.Level2 => 0,
                    BarType.LineBreak => 1003000,//default=3, scale=0
                    BarType.Momentum => 100,
                    BarType.PointAndFigureClose => 1050003, //default=ATR(14), scale=3
                    BarType.PointAndFigureHighLow => 1050003, //default=ATR(14), scale=3
                    BarType.Range => 100,
                    BarType.Renko => 100,
                    BarType.Tick => 0,
                    BarType.Volume => 100000000,
                    _ => 1,
                };
            }
            else return 1;
        }

        /// <summary>
        /// Bars of a day or longer read day data, Minute bars read minute data, BidAsk reads Bid
        /// and Level2 reads Level2; every other bar type, including unlisted values, reads Trade.
        /// </summary>
        public static BarSourceType DefaultBarSourceType(this BarType barType)
        {
            return barType switch
            {
                BarType.Year => BarSourceType.Day,
                BarType.Month => BarSourceType.Day,
                BarType.Week => BarSourceType.Day,
                BarType.Day => BarSourceType.Day,
                BarType.Second => BarSourceType.Trade,
                BarType.Minute => BarSourceType.Minute,
                BarType.BidAsk => BarSourceType.Bid,
                BarType.Custom => BarSourceType.Trade,
                BarType.HeikinAshi => BarSourceType.Trade,
                BarType.Kagi => BarSourceType.Trade,
                BarType.Level2 => BarSourceType.Level2,
                BarType.LineBreak => BarSourceType.Trade,
                BarType.Momentum => BarSourceType.Trade,
                BarType.PointAndFigureClose => BarSourceType.Trade,
                BarType.PointAndFigureHighLow => BarSourceType.Trade,
                BarType.Range => BarSourceType.Trade,
                BarType.Renko => BarSourceType.Trade,
                BarType.Tick => BarSourceType.Trade,
                BarType.Volume => BarSourceType.Trade,
                _ => BarSourceType.Trade,
            };
        }

        /// <summary>
        /// Kagi and point-and-figure charts get matching bar types, with point-and-figure using the
        /// close-based variant. Every other chart style, including unlisted values, defaults to
        /// daily bars.
        /// </summary>
        public static BarType DefaultBarType(this ChartType chartType)
        {
            return chartType switch
            {
                ChartType.Box => BarType.Day,
                ChartType.Candlestick => BarType.Day,
                ChartType.CandlestickWithTrend => BarType.Day,
                ChartType.Candlevolume => BarType.Day,
                ChartType.DotOnClose => BarType.Day,
                ChartType.Equivolume => BarType.Day,
                ChartType.HiLo => BarType.Day,
                ChartType.VolumeHistogram => BarType.Day,
                ChartType.HLC => BarType.Day,
                ChartType.Kagi => BarType.Kagi,
                ChartType.Line => BarType.Day,
                ChartType.Mountain => BarType.Day,
                ChartType.OHLC => BarType.Day,
                ChartType.OpenClose => BarType.Day,
                ChartType.PointAndFigure => BarType.PointAndFigureClose,
                _ => BarType.Day,
            };
        }

        /// <summary>
        /// Picks the chart style a bar type opens with; brick-like types use Box, and Kagi and
        /// point-and-figure bars their own styles.
        /// </summary>
        public static ChartType DefaultChartType(this BarType barType)
        {
            // Each listed result is accepted by IsBarTypeChartTypeMatch for that bar type; for
            // example, LineBreak and Renko accept only Box, and Box is what they get here.
            return barType switch
            {
                BarType.BidAsk => ChartType.Box,
                BarType.Custom => ChartType.Candlestick,
                BarType.Day => ChartType.Candlestick,
                BarType.HeikinAshi => ChartType.Candlestick,
                BarType.Kagi => ChartType.Kagi,
                BarType.LineBreak => ChartType.Box,
                BarType.Minute => ChartType.Candlestick,
                BarType.Momentum => ChartType.Box,
                BarType.Month => ChartType.Candlestick,
                BarType.PointAndFigureClose => ChartType.PointAndFigure,
                BarType.PointAndFigureHighLow => ChartType.PointAndFigure,
                BarType.Range => ChartType.Candlestick,
                BarType.Renko => ChartType.Box,
                BarType.Second => ChartType.Candlestick,
                BarType.Tick => ChartType.Candlestick,
                BarType.Volume => ChartType.Candlestick,
                BarType.Week => ChartType.Candlestick,
                BarType.Year => ChartType.Candlestick,
                _ => ChartType.Candlestick,
            };
        }

        /// <summary>
        /// Returns how many timeframe units to load. For Days: tick sources get 1 (3 for Volume
        /// bars), minute data gets 5, and day or any other source gets 365. Any timeframe type
        /// other than Days or Hours returns 1.
        /// </summary>
        public static int DefaultTimeframe(this TimeFrameType timeFrameType, BarSourceType barSourceType, BarType barType)
        {
            if (timeFrameType == TimeFrameType.Days)
            {
                if (barSourceType is BarSourceType.Trade or BarSourceType.Bid or BarSourceType.Ask)
                {
                    //default values when data source is tick
                    return barType == BarType.Volume ? 3 : 1;
                }
                else if (barSourceType == BarSourceType.Minute)
                    return 5;
                else return 365;
            }
            else if (timeFrameType == TimeFrameType.Hours)
            {
                // These are the same spans in hours, 24 for one day and 8760 for 365 days. The
                // tick case is 1 here and has no Volume exception.
                if (barSourceType is BarSourceType.Trade or BarSourceType.Bid or BarSourceType.Ask)
                {
                    return 1;
                }
                else if (barSourceType == BarSourceType.Minute)
                    return 24;
                else return 8760;
            }
            else return 1;
        }

        /// <summary>
        /// Unpacks sizes that hold several whole numbers in one double, as millions, thousands and
        /// units. Bar types other than point-and-figure, Kagi and LineBreak are printed as plain
        /// numbers.
        /// </summary>
        public static string FormatBarSize(this BarType barType, double barSize)
        {
            if (barType is BarType.PointAndFigureClose or BarType.PointAndFigureHighLow)
            {
                // box size(include scale), reversalamount x scale
                double value = Math.Abs(barSize);
                // Uses the absolute value so that the sign, which flags a percentage box, does not
                // distort the digit groups.
                double boxSize = (int)(value / 1e6);
                // The cast applies before the division, so this is integer division and the last
                // three digits are dropped: for 1050003, 1050003 − 1000000 = 50003, and 50003 /
                // 1000 = 50, so the scale is 50.
                double scale = (int)(value - (boxSize * 1e6)) / 1000;
                // A negative size appends "%"; for example, -1050003 formats as "1x50%" and
                // 1050003 as "1x50".
                return barSize < 0 ? $"{boxSize}x{scale}%" : $"{boxSize}x{scale}";
            }
            else if (barType is BarType.Kagi or BarType.LineBreak)
            {
                // reversalamount, scale
                double reversalamount = (int)(barSize / 1e6);
                // This branch has no Math.Abs, so it unpacks the signed value directly. For
                // 1003000 the reversal is 1 and this thousands group is (int)(3000 / 1000) = 3.
                double scale = (int)((barSize - (reversalamount * 1e6)) / 1000);
                // The units group is whatever remains after removing millions and thousands; for
                // 1003000 it is 0.
                double type = (int)(barSize - (reversalamount * 1e6) - (scale * 1e3));

                // All three groups are printed, so 1003000 becomes "1x3x0", unlike the
                // point-and-figure branch, which prints two.
                return $"{reversalamount}x{scale}x{type}";
            }
            else return barSize.ToString();
        }

        /// <summary>
        /// Maps the source to the bar type that represents its granularity and lets IsMatch decide.
        /// Bid, Ask and any other unlisted source always return false.
        /// </summary>
        public static bool IsBarSourceMatch(this BarType barType, BarSourceType barSourceType)
        {
            if (barSourceType == BarSourceType.Trade)
            {
                // Trade data is treated as tick data, which can build every bar type except
                // Level2.
                return IsMatch(BarType.Tick, barType);
            }
            else if (barSourceType == BarSourceType.Minute)
            {
                return IsMatch(BarType.Minute, barType);
            }
            else if (barSourceType == BarSourceType.Day)
            {
                return IsMatch(BarType.Day, barType);
            }
            else if (barSourceType == BarSourceType.Level2)
            {
                return IsMatch(BarType.Level2, barType);
            }
            else return false;
        }

        /// <summary>
        /// The six listed types are reported as unsupported; every other bar type, including
        /// unlisted values, is supported.
        /// </summary>
        public static bool IsSupported(this BarType barType)
        {
            return !(barType switch
            {
                BarType.Momentum => true,
                BarType.Renko => true,
                BarType.Kagi => true,
                BarType.PointAndFigureClose => true,
                BarType.PointAndFigureHighLow => true,
                BarType.BidAsk => true,
                _ => false,
            });
        }

        /// <summary>
        /// Time, tick, range, momentum, HeikinAshi and BidAsk bars accept every chart style except
        /// Kagi and PointAndFigure. Custom accepts any style, while Kagi, LineBreak, Renko and the
        /// point-and-figure types each accept exactly one.
        /// </summary>
        public static bool IsBarTypeChartTypeMatch(this BarType barType, ChartType chartType)
        {
            switch (barType)
            {
                case BarType.Year:
                case BarType.Month:
                case BarType.Week:
                case BarType.Day:
                case BarType.Second:
                case BarType.Minute:
                case BarType.Tick:
                case BarType.Range:
                case BarType.Momentum:
                case BarType.HeikinAshi:
                case BarType.BidAsk:
                    switch (chartType)
                    {
                        case ChartType.Box:
                            return true;
                        case ChartType.Candlestick:
                            return true;
                        case ChartType.CandlestickWithTrend:
                            return true;
                        case ChartType.Candlevolume:
                            return true;
                        case ChartType.DotOnClose:
                            return true;
                        case ChartType.Equivolume:
                            return true;
                        case ChartType.HiLo:
                            return true;
                        case ChartType.VolumeHistogram:
                            return true;
                        case ChartType.HLC:
                            return true;
                        case ChartType.Kagi:
                            return false;
                        case ChartType.Line:
                            return true;
                        case ChartType.Mountain:
                            return true;
                        case ChartType.OHLC:
                            return true;
                        case ChartType.OpenClose:
                            return true;
                        case ChartType.PointAndFigure:
                            return false;
                    }
                    // A chart style not named in the inner switch falls out of it and is rejected.
                    return false;
                case BarType.Custom:
                    return true;
                case BarType.Kagi:
                    return chartType is ChartType.Kagi;
                case BarType.LineBreak:
                    return chartType is ChartType.Box;
                case BarType.Renko:
                    return chartType is ChartType.Box;
                case BarType.PointAndFigureClose:
                case BarType.PointAndFigureHighLow:
                    return chartType is ChartType.PointAndFigure;
                // Volume bars follow the same list as time bars except that VolumeHistogram is
                // also refused.
                case BarType.Volume:
                    switch (chartType)
                    {
                        case ChartType.Box:
                            return true;
                        case ChartType.Candlestick:
                            return true;
                        case ChartType.CandlestickWithTrend:
                            return true;
                        case ChartType.Candlevolume:
                            return true;
                        case ChartType.DotOnClose:
                            return true;
                        case ChartType.Equivolume:
                            return true;
                        case ChartType.HiLo:
                            return true;
                        case ChartType.VolumeHistogram:
                            return false;
                        case ChartType.HLC:
                            return true;
                        case ChartType.Kagi:
                            return false;
                        case ChartType.Line:
                            return true;
                        case ChartType.Mountain:
                            return true;
                        case ChartType.OHLC:
                            return true;
                        case ChartType.OpenClose:
                            return true;
                        case ChartType.PointAndFigure:
                            return false;
                    }
                    return false;
            }
            // Any bar type not named in the outer switch is rejected.
            return false;
        }

        /// <summary>
        /// The first argument is the granularity of the data; it can build bars of equal or coarser
        /// granularity. For example, IsMatch(BarType.Minute, BarType.Renko) is true, but
        /// IsMatch(BarType.Minute, BarType.Second) is false.
        /// </summary>
        public static bool IsMatch(this BarType dataSourceBarType, BarType barType)
        {
            if (dataSourceBarType == BarType.Tick)
            {
                // Tick data can build every bar type except Level2 bars.
                if (barType == BarType.Level2) return false;
                else return true;
            }
            else if (dataSourceBarType == BarType.Minute)
            {
                // Minute data cannot produce sub-minute bars or tick-based bars (Tick, BidAsk),
                // nor Level2 bars.
                if (barType is BarType.Second or BarType.Level2 or BarType.Tick or BarType.BidAsk) return false;
                else return true;
            }
            else if (dataSourceBarType == BarType.Day)
            {
                // Day data loses everything minute data loses, and Minute bars as well.
                if (barType is BarType.Second or BarType.Minute or BarType.Level2 or BarType.Tick or BarType.BidAsk) return false;
                else return true;
            }
            else if (dataSourceBarType == BarType.Level2 && barType == BarType.Level2) return true;
            else return false;
        }

        /// <summary>
        /// True only for Day and Minute; Trade, Bid, Ask and Level2 return false.
        /// </summary>
        public static bool IsNonTickType(this BarSourceType barSourceType)
        {
            return barSourceType is BarSourceType.Day or BarSourceType.Minute;
        }

        /// <summary>
        /// True only for the six calendar and clock types. Activity-based bars such as Tick, Volume
        /// and Range, and all other types, return false.
        /// </summary>
        public static bool IsTimeType(this BarType barType)
        {
            return barType is BarType.Day or BarType.Minute or BarType.Month 
                           or BarType.Second or BarType.Week or BarType.Year;
        }
    }
}
