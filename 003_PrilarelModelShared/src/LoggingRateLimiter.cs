/*
 * Suppresses repeated log messages that match a regular expression. ValidateMessage counts each
 * match under a lock and rejects matches past maxCount. The first rejected match schedules
 * TryTriggerResetAndLog after timeSpan, which raises OnPrintSuppressedMessageCount with the number
 * suppressed and resets the count. Messages that do not match pass without being counted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Prilarel.Model.Shared;

public class LoggingRateLimiter
{
    /// <summary>
    /// Receives the summary text built in TryTriggerResetAndLog; with no subscriber the summary is
    /// dropped, but the count is still reset.
    /// </summary>
    public event Action<string>? OnPrintSuppressedMessageCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Regex _pattern;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TimeSpan _timeSpan;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int _maxCount;

    /// <summary>
    /// Matches seen since the last reset; it is read and written only inside lock (this).
    /// </summary>
    private int _curCount = 0;

    public LoggingRateLimiter(Regex pattern, TimeSpan timeSpan, int maxCount)
    {
        _pattern = pattern;
        _timeSpan = timeSpan;
        _maxCount = maxCount;
    }

    public void TryTriggerResetAndLog()
    {
        lock (this)
        {
            // Nothing was suppressed, so the count is kept; this is the only reset point, so
            // matches below the limit carry over, and with maxCount 1 a second match much later is
            // still rejected.
            if (_curCount <= _maxCount)
                return;

            // With maxCount 1 and three matches, _curCount is 3, and the text reports 2
            // suppressed.
            OnPrintSuppressedMessageCount?.Invoke($"Message suppressed {_curCount - _maxCount} times due to over logging. Pattern = \"{_pattern}\"");
            _curCount = 0;
        }
    }

    /// <summary>
    /// Validates that the message may be logged without effecting log rate limits.
    /// Accumulates per-message and counts against rate limits if pattern matches.
    /// </summary>
    /// <param name="message"></param>
    /// <returns>True if pattern doesn't match the given message or if the maximum count hasn't been exceeded</returns>
    public bool ValidateMessage(string message)
    {
        if (!_pattern.IsMatch(message))
            return true;

        lock (this)
        {
            _curCount++;

            if (_curCount <= _maxCount)
                return true;

            // Only the first overflow, where the count is exactly maxCount + 1, schedules a reset,
            // so one delayed task is pending per burst and later matches just return false.
            if (_curCount == _maxCount + 1) // attempt delayed printing and reset count
            {
                Task.Delay(_timeSpan).ContinueWith(_ =>
                {
                    // Exceptions from the reset or from event handlers are swallowed, so the
                    // continuation never faults.
                    try
                    {
                        TryTriggerResetAndLog();
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }

            return false; // kill message to circumvent logging overload
        }
    }

    /// <summary>
    /// Builds a new list of fresh limiters on each call, so counts are not shared between calls;
    /// each lets the first match through and rejects later ones until its one-minute reset runs.
    /// </summary>
    public static List<LoggingRateLimiter> GetGlobalSuppressionLimiters() => [
        new LoggingRateLimiter(
            pattern: new Regex(@"ImportClientHelper \| SetRequestStatus \| Request failed\. requestId=\d+, status=Error, message=Error streaming daily FX candles for quote prices: .+"),
            timeSpan: TimeSpan.FromMinutes(1),
            maxCount: 1
        ),
        new LoggingRateLimiter(
            pattern: new Regex(@"ImportClientHelper \| SetRequestStatus \| Request failed\. requestId=\d+, status=Error, message=Forex L2 data not supported by DX Feed.+"),
            timeSpan: TimeSpan.FromMinutes(1),
            maxCount: 1
        ),
        new LoggingRateLimiter(
            pattern: new Regex(@"ImportClientHelper \| SetRequestStatus \| Request failed\. requestId=\d+, status=Error, message=Data adapter isn't connected.+"),
            timeSpan: TimeSpan.FromMinutes(1),
            maxCount: 1
        ),
        new LoggingRateLimiter(
            pattern: new Regex(@"BaseDataAdapter \| DisconnectOrError \| Disconnect data adapter dxFeed due to error: Connection failed: ""A task was canceled\."".+"),
            timeSpan: TimeSpan.FromMinutes(1),
            maxCount: 1
        )
    ];
}
