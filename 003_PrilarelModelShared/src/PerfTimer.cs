/*
 * Accumulates timings of code blocks wrapped in using. Each instance starts a stopwatch on
 * construction, and on Dispose adds its elapsed ticks and a count to a shared Record looked up by
 * class, member and context name. Records live in a static concurrent dictionary and are reset
 * when no timer for that key was created within resetTimeout.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Prilarel.Model.Shared;

public class PerfTimer : IDisposable
{
    private readonly string _displayKey;
    private readonly string? _context;
    private readonly int _printEvery;
    private readonly Record _record;
    private readonly Stopwatch _sw = Stopwatch.StartNew();

    private static readonly ConcurrentDictionary<string, Record> _records = new();
    private class Record
    {
        public Stopwatch SinceReset { get; } = Stopwatch.StartNew();
        public Stopwatch SinceUpdate { get; } = Stopwatch.StartNew();

        public int Instances { get; set; }
        public long TotalTicks { get; set; }

        public void Reset()
        {
            SinceUpdate.Restart();
            SinceReset.Restart();
            Instances = 0;
            TotalTicks = 0;
        }
    }

    public PerfTimer(TimeSpan resetTimeout, int printEvery, string? className = null,
        string? context = null, [CallerMemberName] string memberName = "")
    {
        _printEvery = printEvery;
        _displayKey = className + "." + memberName;
        _context = context;
        // Null className and context give a key like ".Run."; Trim('.') strips the outer dots when
        // the key is printed.
        var key = $"{_displayKey}.{context}";
        _record = _records.GetOrAdd(key, _ => new Record());

        if (_record.SinceUpdate.Elapsed >= resetTimeout)
            _record.Reset();
        else
            _record.SinceUpdate.Restart();
    }

    public void Dispose()
    {
        lock (_record)
        {
            _record.TotalTicks += _sw.Elapsed.Ticks;
            _record.Instances++;
        }

        // Prints on every printEvery-th disposal; a printEvery of zero makes this modulo throw
        // DivideByZeroException.
        if (_record.Instances % _printEvery != 0) return;
        Debug.WriteLine(
            $"[{_displayKey.Trim('.')}] Last: {_sw.Elapsed.TotalSeconds:f3}s\tCount: {_record.Instances}\t" +
            $"Total: {TimeSpan.FromTicks(_record.TotalTicks).TotalSeconds:f3}s\tSince Reset: {_record.SinceReset.Elapsed.TotalSeconds:f3}s\t{_context ?? ""}");
    }
}
