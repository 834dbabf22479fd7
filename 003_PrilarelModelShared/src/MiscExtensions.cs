/*
 * Independent extension helpers that share no state: tolerant double comparison, line prefixing,
 * character removal, exception suppression, forwarding a task's outcome, rounding up, binary
 * serialization, base64 decoding, edit distance and snake-case naming.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Prilarel.Model.Shared;

public static class MiscExtensions
{
	public static bool ApproxEqual(this double a, double b, double tolerance = 1e-100)
	{
		return ApproxCompare(a, b, tolerance) == 0;
	}
	
	public static int ApproxCompare(this double a, double b, double tolerance = 1e-100)
	{
		// A difference within tolerance gives 0, otherwise CompareTo order applies: (1.0, 1.05,
		// 0.1) gives 0 and (1.0, 2.0, 0.1) gives -1. A NaN fails the tolerance test, and CompareTo
		// ranks it below every number.
		return Math.Abs(a - b) <= tolerance ? 0 : a.CompareTo(b);
	}

	public static string PrefixLines(this string str, string prefix)
	{
		// Splits only on Environment.NewLine, so a bare \n on Windows stays inside one line; an
		// empty string comes back as the prefix alone.
		var lines = str.Split(Environment.NewLine, StringSplitOptions.None)
			.Select(l => prefix + l);

		return string.Join(Environment.NewLine, lines);
	}

	public static string RemoveCharacters(this string str, params char[] chars) => chars.Aggregate(str, (curStr, c) => curStr.Replace(c.ToString(), ""));

	public static string RemoveCharacters(this string str, string chars) => RemoveCharacters(str, chars.ToCharArray());

	public static void SuppressExceptions(this Action action, Func<Exception, bool>? ignoreFilter = default)
	{
		try
		{
			action();
		}
		catch (Exception e) when (ignoreFilter?.Invoke(e) ?? true)
		{
			System.Diagnostics.Debug.WriteLine($"Suppressed exception : {e.Message}");
		}
	}

	public static void TryPropagateTo(this Task task, TaskCompletionSource taskCompletionSource)
	{
		task.ContinueWith(self =>
		{
			if (task.IsFaulted)
				taskCompletionSource.TrySetException(self.Exception!);
			else if (task.IsCanceled)
				taskCompletionSource.TrySetCanceled();
			else
				taskCompletionSource.TrySetResult();
		});
	}

	public static void TryPropagateTo<TResult>(this Task<TResult> task, TaskCompletionSource<TResult> taskCompletionSource)
	{
		task.ContinueWith(self =>
		{
			if (task.IsFaulted)
				taskCompletionSource.TrySetException(self.Exception!);
			else if (task.IsCanceled)
				taskCompletionSource.TrySetCanceled();
			else
				taskCompletionSource.TrySetResult(task.Result);
		});
	}

	public static double Ciel(this double value, int decimals)
	{
		var multiplier = Math.Pow(10, decimals);
		// Rounds toward positive infinity at the given decimals: 1.231 with 2 becomes 123.1, then
		// 124, then 1.24, and -1.239 gives -1.23.
		return Math.Ceiling(value * multiplier) / multiplier;
	}

	public static byte[]? SerializeBinary<T>(this T value)
	{
		if (value == null) return null;

		using var ms = new MemoryStream();

		var bf = new BinaryFormatter();
		bf.Serialize(ms, value);

		return ms.ToArray();
	}

	private static string CleanBase64String(string base64String)
	{
		base64String = base64String.Replace('-', '+').Replace('_', '/');

		// Padding can be missing with different length. We need to add them for correct decoding.
		switch (base64String.Length % 4)
		{
			// A 6-character input gets two pad characters and a 7-character one gets one; a
			// remainder of 1 is left unpadded, and Convert.FromBase64String rejects it.
			case 2:
				base64String += "==";
				break;
			case 3:
				base64String += "=";
				break;
		}

		return base64String;
	}

	public static string DecodeBase64String(this string str)
	{
		var cleaned = CleanBase64String(str);
		return Encoding.UTF8.GetString(Convert.FromBase64String(cleaned));
	}

	public static bool IsBracketOrderType(this OrderType orderType) => orderType is OrderType.BracketLimit or OrderType.BracketMarket or OrderType.BracketStop
		or OrderType.BracketStopLimit or OrderType.BracketTrailingStop or OrderType.BracketTrailingStopLimit;

	public static int WordDistance(this string string1, string string2)
	{
		// The swap puts the shorter string on the columns, so the two rows use memory only in
		// proportion to its length.
		if (string1.Length < string2.Length)
		{
			(string1, string2) = (string2, string1);
		}

		// This algorithm is memory-friendly.
		var columnCount = string2.Length + 1;
		var vector0 = new int[columnCount];
		var vector1 = new int[columnCount];

		for (var i = 0; i <= string2.Length; i++)
			vector0[i] = i;

		for (var j = 1; j <= string1.Length; j++)
		{
			vector1[0] = j;

			for (var i = 1; i <= string2.Length; i++)
			{
				var cost = (string1[j - 1] == string2[i - 1]) ? 0 : 1;
				// Each cell takes the cheapest of insert, delete or substitute: for "ab" against
				// "a" the rows go [0,1], then [1,0], then [2,1], giving a distance of 1.
				vector1[i] = Math.Min(Math.Min(vector1[i - 1] + 1, vector0[i] + 1), vector0[i - 1] + cost);
			}

			(vector0, vector1) = (vector1, vector0);
		}

		// After the final swap the last row computed sits in vector0; an empty second string
		// yields the first string's length.
		return vector0[string2.Length];
	}

	public static string ToSnakeCase(this string str)
	{
		if (string.IsNullOrEmpty(str))
			return str;

		var sb = new StringBuilder(str.Length + 5);

		for (var i = 0; i < str.Length; i++)
		{
			var c = str[i];

			if (!char.IsUpper(c))
			{
				sb.Append(c);
				continue;
			}

			// An underscore goes before a capital that follows a lowercase letter or begins a word
			// after an acronym: "myValue" gives "my_value" and "HTTPServer" gives "http_server".
			if (i > 0 && (char.IsLower(str[i - 1]) || i + 1 < str.Length && char.IsLower(str[i + 1])))
				sb.Append('_');

			sb.Append(char.ToLowerInvariant(c));
		}

		return sb.ToString();
	}
}
