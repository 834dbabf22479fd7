using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Extensions for enums.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Performs a conversion based on transaction direction
        /// </summary>
        public static int AsInt(this OrderDirection direction) => direction == OrderDirection.Long ? 1 : -1;

        /// <summary>
        /// Performs a conversion based on action type
        /// </summary>
        public static int AsInt(this OrderAction action) => action is OrderAction.Buy or OrderAction.BuyToCover ? 1 : -1;
    }
}
