/*
 * Log file categories: alert, broker, data, journal, news and RSS, numbered 0 to 5.
 */
using System.Reflection;

namespace Prilarel.Model.Shared
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum LogFileType
    {
        Alert,
        Broker,
        Data,
        Journal,
        News,
        Rss
    }
}
