/*
 * Turns numbers into display strings: currency with a symbol, compact K/M forms, plain numbers,
 * percents and durations. Currency, KCurrency, KNumber, Number, Percent and BigNumberPercent first
 * call TryGetNonFiniteLabel, so infinities, NaN and type extremes print as "+∞", "-∞" or "N/A".
 * The other formatters skip that check. Separators and decimal points follow the current culture.
 */
namespace Prilarel.Model.Shared;

using System;
using System.Diagnostics.CodeAnalysis;

public static class UtilityStringFormat
{
  /// <summary>
  /// The match is exact and case-sensitive, and an unknown or null code gives "¤". Some codes share
  /// a symbol: USD and MXN give "$", and SEK and NOK give "kr".
  /// </summary>
  private static string GetCurrencySymbol(string currencyCode)
  {
    return currencyCode switch
    {
      "USD" => "$",
      "MXN" => "$",
      "EUR" => "€",
      "GBP" => "£",
      "JPY" => "¥",
      "ILS" => "₪",
      "KRW" => "₩",
      "INR" => "₨",
      "THB" => "฿",
      "CHF" => "₣",
      "CNY" => "¥",
      "AUD" => "A$",
      "CAD" => "C$",
      "NZD" => "NZ$",
      "BRL" => "R$",
      "CRC" => "₡",
      "VND" => "₫",
      "PHP" => "₱",
      "ZAR" => "R",
      "SEK" => "kr",
      "CNH" => "¥",
      "NOK" => "kr",
      "TRY" => "₺",
      "HKD" => "HK$",
      _ => "¤",
    };
  }

  /// <summary>
  /// Formats the specified currency value.
  /// </summary>
  /// <param name="value">The value.</param>
  /// <param name="currencyCode">The currency code, given as normal (not upper- or lower-cased)</param>
  /// <param name="decimals">The number of decimal.</param>
  /// <returns>A string representation of the currency in the correct format.</returns>
  public static string Currency(double value, string currencyCode, int decimals = -1)
  {
    var currencySymbol = GetCurrencySymbol(currencyCode);
    if (TryGetNonFiniteLabel(value, out var label))
      return currencySymbol + label;

    // Decimals 0 to 5 round first and then show at least that many digits. Any other value,
    // including the default -1, rounds to 6 and shows up to 4 digits without trailing zeros:
    // 0.123456 in USD gives "$0.1235". The symbol comes before the sign, so -5 gives "$-5".
    return decimals switch
    {
      0 => $"{currencySymbol}{Math.Round(value, 0):#,###,###,##0}",
      1 => $"{currencySymbol}{Math.Round(value, 1):#,###,###,##0.0####}",
      2 => $"{currencySymbol}{Math.Round(value, 2):#,###,###,##0.00###}",
      3 => $"{currencySymbol}{Math.Round(value, 3):#,###,###,##0.000##}",
      4 => $"{currencySymbol}{Math.Round(value, 4):#,###,###,##0.0000#}",
      5 => $"{currencySymbol}{Math.Round(value, 5):#,###,###,##0.00000}",
      _ => $"{currencySymbol}{Math.Round(value, 6):#,###,###,##0.####}",
    };
  }

  /// <summary>
  /// Decimal K number.
  /// </summary>
  public static string DecimalKNumber(double value, int decimals)
  {
    var absoluteValue = Math.Abs(value);
    // Below 10,000 the decimals argument applies. Above that, K always uses one decimal and M two,
    // so 12,345 gives "12.3K".
    return absoluteValue switch
    {
      < 10000 => Math.Round(value, decimals).ToString($"N{decimals}"),
      < 1000000 => $"{Math.Round(value / 1000.0, 1)}K",
      _ => $"{Math.Round(value / 1000000.0, 2)}M",
    };
  }

  /// <summary>
  /// Decimal number.
  /// </summary>
  public static string DecimalNumber(double value, int decimals)
  {
    // Math.Round throws if decimals is outside 0 to 15.
    return Math.Round(value, decimals).ToString($"N{decimals}");
  }
  
  /// <summary>
  /// Decimal number without commas as separators.
  /// </summary>
  /// <remarks>This intended for use in contexts in which a user may type in a number.</remarks>
  public static string DecimalNumberWithoutSeparators(double value, int decimals)
  {
    // The F format has no group separators, so a user can type the result back in as is.
    return Math.Round(value, decimals).ToString($"F{decimals}");
  }
  
  /// <summary>
  /// Decimal K currency.
  /// </summary>
  public static string KCurrency(double value, string currencyCode)
  {
    var currencySymbol = GetCurrencySymbol(currencyCode);
    if (TryGetNonFiniteLabel(value, out var label))
      return currencySymbol + label;

    var abs = Math.Abs(value);
    // Below 1,000 the value is not rounded and shows up to 8 decimals. Otherwise 1,234 in USD
    // gives "$1.2K", and 2,500,000 gives "$2.5M".
    return abs switch
    {
      < 1000 => $"{currencySymbol}{value:#,###,###,##0.########}",
      < 1000000 => $"{currencySymbol}{Math.Round(value / 1000.0, 1)}K",
      _ => $"{currencySymbol}{Math.Round(value / 1000000.0, 2)}M",
    };
  }

  /// <summary>
  /// K number.
  /// </summary>
  public static string KNumber(double value)
  {
    if (TryGetNonFiniteLabel(value, out var label))
      return label;
    
    var abs = Math.Abs(value);
    // Same as KCurrency except that millions keep three decimals: 1,234,567 gives "1.235M".
    return abs switch
    {
      < 1000 => $"{value:#,###,###,##0.########}",
      < 1000000 => $"{Math.Round(value / 1000.0, 1)}K",
      _ => $"{Math.Round(value / 1000000.0, 3)}M",
    };
  }

  /// <summary>
  /// Number.
  /// </summary>
  public static string Number(double value)
  {
    if (TryGetNonFiniteLabel(value, out var label))
      return label;
    
    // Below 1,000 there are no digits to group, so the only difference between the two formats is
    // the separator pattern. Both show up to 8 decimals.
    return Math.Abs(value) < 1000
      ? $"{value:#########0.########}"
      : $"{value:#,###,###,##0.########}";
  }

  /// <summary>
  /// Percent.
  /// </summary>
  /// <remarks>
  /// The <paramref name="value"/> is assumed to already have been multiplied by 100 beforehand.
  /// </remarks>
  public static string Percent(double value, int decimals = 2)
  {
    if (TryGetNonFiniteLabel(value, out var label))
      return $"{label}%";
    
    // For 1 and 2 the value is not rounded first, so the trailing # places still show: 12.345678
    // with 1 gives "12.34568%". Above 2 the format has exactly that many zeros, and a negative
    // count falls through to the whole-number form.
    return decimals switch
    {
      0 => $"{value:#,###,###,##0}%",
      1 => $"{value:#,###,###,##0.0####}%",
      2 => $"{value:#,###,###,##0.00###}%",
      > 2 => $"{value.ToString("#,###,###,##0." + new string('0', decimals))}%",
      _ => $"{value:#,###,###,##0}%",
    };
  }

  public static string BigNumberPercent(double value, int decimals = 2)
  {
    if (TryGetNonFiniteLabel(value, out var label))
      return $"{label}%";
    
    // A magnitude above one billion uses two-decimal exponent notation: 2.5e9 gives "2.50e+009%".
    return Math.Abs(value) > 1_000_000_000
      ? $"{Math.Round(value, decimals):e2}%"
      : Percent(value, decimals);
  }

  /// <summary>
  /// Constant patterns match only a boxed value of the same type, so a double never matches the
  /// int, float, long or decimal arms. MaxValue and MinValue count as infinities, and the
  /// double.NaN pattern does match NaN.
  /// </summary>
  public static bool TryGetNonFiniteLabel(object number, [NotNullWhen(true)] out string label)
  {
    label = number switch
    {
      _ when number is double.MaxValue || number is double.PositiveInfinity => "+∞",
      _ when number is double.MinValue || number is double.NegativeInfinity => "-∞",
      _ when number is double.NaN => "N/A",
      _ when number is int.MinValue => "-∞",
      _ when number is int.MaxValue => "+∞",
      _ when number is float.MaxValue || number is float.PositiveInfinity => "+∞",
      _ when number is float.MinValue || number is float.NegativeInfinity => "-∞",
      _ when number is float.NaN => "N/A",
      _ when number is long.MinValue => "-∞",
      _ when number is long.MaxValue => "+∞",
      _ when number is decimal.MinValue => "-∞",
      _ when number is decimal.MaxValue => "+∞",
      _ => null,
    };

    return label is not null;
  }

  /// <summary>
  /// Time.
  /// </summary>
  public static string Time(double value)
  {
    // The value is read as milliseconds, and anything below 1,000, including negatives, prints
    // unrounded. For example, 90,000 gives "1.5 / m".
    return value switch
    {
      < 1000 => $"{value} / ms",
      < 60000 => $"{Math.Round(value / 1000.0, 2)} / s",
      < 3600000 => $"{Math.Round(value / 60000.0, 2)} / m",
      < 86400000 => $"{Math.Round(value / 3600000.0, 2)} / h",
      _ => $"{Math.Round(value / 86400000.0, 2)} / d",
    };
  }
}
