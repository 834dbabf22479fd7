// Stand-in for the trading platform: its market data feed. Reads bars from a CSV file of
// time,open,high,low,close,volume rows (UTC times, invariant culture numbers).
using System.Globalization;

namespace Prilarel.Host;

internal sealed record CsvBar(DateTime Time, double Open, double High, double Low, double Close, double Volume);

/// <summary>
/// The rows of a bar file and the most decimals written in any price, which gives the tick size.
/// </summary>
internal sealed record BarFile(string Name, IReadOnlyList<CsvBar> Bars, int PriceDecimals);

internal static class BarCsv
{
    private static readonly string[] Columns = ["time", "open", "high", "low", "close", "volume"];

    public static BarFile Read(string path)
    {
        string[] lines;
        try
        {
            lines = File.ReadAllLines(path);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            throw new HostException($"cannot read bars file '{path}': {ex.Message}");
        }

        var bars = new List<CsvBar>();
        var decimals = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            var line = lines[i].Trim();
            if (line.Length == 0)
                continue;

            var fields = line.Split(',').Select(f => f.Trim()).ToArray();
            // A header row naming the columns is allowed as the first row.
            if (bars.Count == 0 && fields[0].Equals(Columns[0], StringComparison.OrdinalIgnoreCase))
                continue;

            if (fields.Length != Columns.Length)
                throw new HostException($"{path}:{i + 1}: expected {Columns.Length} fields ({string.Join(',', Columns)}), found {fields.Length}");

            if (!DateTime.TryParse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
                throw new HostException($"{path}:{i + 1}: cannot parse '{fields[0]}' as time");

            var values = new double[5];
            for (int c = 1; c < fields.Length; c++)
            {
                if (!double.TryParse(fields[c], NumberStyles.Float, CultureInfo.InvariantCulture, out values[c - 1]))
                    throw new HostException($"{path}:{i + 1}: cannot parse '{fields[c]}' as {Columns[c]}");
                if (c < 5 && fields[c].IndexOf('.') is var dot and >= 0)
                    decimals = Math.Max(decimals, fields[c].Length - dot - 1);
            }

            if (bars.Count > 0 && time <= bars[^1].Time)
                throw new HostException($"{path}:{i + 1}: time {time:O} is not after the previous row's");

            bars.Add(new CsvBar(time, values[0], values[1], values[2], values[3], values[4]));
        }

        if (bars.Count == 0)
            throw new HostException($"{path}: no bars");

        return new BarFile(Path.GetFileNameWithoutExtension(path), bars, decimals);
    }
}

/// <summary>
/// A failure the host reports with a message and a non-zero exit code.
/// </summary>
internal sealed class HostException(string message) : Exception(message);
