/*
 * Counts the decimal places in a tick size by turning it into an invariant string and parsing that
 * back as a decimal.
 */
namespace Prilarel.Model.Shared;

using System.Globalization;
using System.Numerics;

public static class UtilityTickSize
{
  public static int GetDecimalPlaces(double tickSize)
  {
    var convertedTickSize = System.Convert.ToString(tickSize, CultureInfo.InvariantCulture);
    
    // Parsing as decimal turns exponent text such as "1E-05" into plain digits. No sign is
    // allowed, so a negative tick throws FormatException.
    convertedTickSize = decimal
      .Parse(convertedTickSize, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture)
      .ToString(CultureInfo.InvariantCulture);
    
    if (!convertedTickSize.Contains('.'))
      return 0;
    
    if (convertedTickSize.Contains("E-0") && convertedTickSize.Length == 5)
      convertedTickSize = tickSize.ToString("N" + convertedTickSize[(convertedTickSize.IndexOf("-") + 1)..]);
    
    // For 0.25, the string "0.25" gives 4 - (1 + 1) = 2.
    return convertedTickSize.Length - (convertedTickSize.IndexOf(".") + 1);
  }
}
