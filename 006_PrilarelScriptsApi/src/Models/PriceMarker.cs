/*
 * Holds an optional function that turns an integer into display text.
 */
using Prilarel.Core.Enums;

namespace Prilarel.Scripts.Api.Models
{
    public class PriceMarker(Func<int, string>? formatter = null)
    {
        public Func<int, string>? Formatter { get; set; } = formatter;
    }
}
