/*
 * A plain mutable record of one log entry: text, title, source, symbol, category, read flag,
 * resource number and UTC timestamp.
 */
using System;

namespace Prilarel.Model.Shared
{
    public class LogMessage
    {
        public int HashCode { get; set; } = 0;
        public bool IsRead { get; set; } = false;
        public string Message { get; set; } = "";
        public LogMessageType MessageType { get; set; } = LogMessageType.Neutral;
        public int ResourceId { get; set; } = 0;
        public string Source { get; set; } = "";
        public string Symbol { get; set; } = "";
        public string Title { get; set; } = "";
        /// <summary>
        /// Defaults to DateTime.MaxValue, so an unset time compares later than any real timestamp.
        /// </summary>
        public DateTime UtcDateTime { get; set; } = DateTime.MaxValue;
    }
}
