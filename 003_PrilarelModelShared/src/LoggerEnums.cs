/*
 * Log levels, log categories and message tones for logging.
 */
namespace Prilarel.Model.Shared;

public enum LogLevel
{
    Info,
    Debug,
    Warning,
    Error,
    Fatal
}

public enum LogType
{
    AlertLog,
    BrokerLog,
    DataLog,
    JournalLog,
    NewsLog,
    RSSLog
}

/// <summary>
/// Numbering starts at 100, so Good is 100, Bad 101, Neutral 102 and Important 103.
/// </summary>
public enum LogMessageType
{
    Good = 100,
    Bad,
    Neutral,
    Important
}
