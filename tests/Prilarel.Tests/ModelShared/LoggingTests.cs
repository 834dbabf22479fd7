using System.Diagnostics;
using System.Text.RegularExpressions;
using Prilarel.Model.Shared;

namespace Prilarel.Tests.ModelShared;

public class LoggingTests : TempFolder
{
	[Fact]
	public void UtilityLog_WritesToTheFile_AndTheGlobalLimiterSuppressesRepeats()
	{
		var path = PathOf("app.log");
		UtilityLog.InitializeLogging(path);

		UtilityLog.WriteMessage(LogLevel.Warning, "Tests", "hello", [1, null], "Run");
		for (var i = 0; i < 3; i++)
			UtilityLog.WriteMessage(LogLevel.Error, "ImportClientHelper", $"Request failed. requestId={i}, status=Error, message=Data adapter isn't connected.", null, "SetRequestStatus");
		UtilityLog.CloseAndFlush();

		var text = File.ReadAllText(path);
		Assert.Contains("[WRN] Tests | Run | hello | (1, null)", text);
		Assert.Contains("requestId=0", text);
		Assert.DoesNotContain("requestId=1", text);
		Assert.Contains("Message suppressed 2 times", text);
	}

	[Fact]
	public async Task RateLimiter_CountsOnlyMatches_AndReportsAfterItsTimeSpan()
	{
		var limiter = new LoggingRateLimiter(new Regex("^noisy"), TimeSpan.FromMilliseconds(50), 2);
		var report = new TaskCompletionSource<string>();
		limiter.OnPrintSuppressedMessageCount += message => report.TrySetResult(message);

		var passed = Enumerable.Range(0, 4).Select(_ => limiter.ValidateMessage("noisy line")).ToArray();

		Assert.Equal([true, true, false, false], passed);
		Assert.True(limiter.ValidateMessage("quiet line"));
		Assert.StartsWith("Message suppressed 2 times", await report.Task.WaitAsync(TimeSpan.FromSeconds(5)));
		Assert.True(limiter.ValidateMessage("noisy again"));
	}

	[Fact]
	public void LogFile_WritesReadsAndRemoves()
	{
		var time = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
		var log = new LogFile(Folder, "Alert.log");
		log.WriteMessage(7, "AAPL", LogMessageType.Good, "filled", "Order", "Broker", time);
		log.WriteMessage(7, "AAPL", LogMessageType.Good, "filled", "Order", "Broker", time);
		// A line break in the text must not end the entries read back.
		log.WriteMessage(7, "MSFT", LogMessageType.Bad, $"rejected{Environment.NewLine}by the broker", utcDateTime: time);
		log.WriteMessage(8, "AAPL", LogMessageType.Neutral, "other", utcDateTime: time);

		Assert.Equal(3, log.GetMessageCount());
		log.RemoveMessage(log.ReadMessages(7, "AAPL").Single());
		log.Close();

		var reopened = new LogFile(Folder, "Alert.log");
		var message = reopened.ReadMessages(7).Single();
		Assert.Equal(($"rejected{Environment.NewLine}by the broker", LogMessageType.Bad, time, "MSFT"), (message.Message, message.MessageType, message.UtcDateTime, message.Symbol));
		Assert.Equal(1, reopened.GetMessageCount(8));
		Assert.Empty(reopened.ReadMessages(9));
		reopened.Close();
	}

	[Theory]
	[InlineData("only<!@!>two", true)]
	[InlineData("x<!@!>1<!@!>Good<!@!>t<!@!>m<!@!>s<!@!>src<!@!>False", false)]
	public void LogFile_KeepsTheLinesBeforeABadOne(string badLine, bool fileKept)
	{
		var log = new LogFile(Folder, "Data.log");
		log.WriteMessage(1, "ES", LogMessageType.Good, "ok");
		log.Close();
		File.AppendAllLines(PathOf("Data.log"), [badLine, "1<!@!>2<!@!>Good<!@!>t<!@!>after<!@!>s<!@!>src<!@!>False"]);

		var reopened = new LogFile(Folder, "Data.log");

		Assert.Equal("ok", reopened.ReadMessages(1).Single().Message);
		Assert.Equal(fileKept, File.Exists(PathOf("Data.log")));
		reopened.Close();
		Assert.Single(new LogFile(Folder, "Data.log").ReadMessages(1));
	}

#if DEBUG
	[Fact]
	public void PerfTimer_CountsInstancesAndTimeWithinTheResetTimeout()
	{
		var lines = new List<string>();
		var listener = new DelegateListener(lines);
		Trace.Listeners.Add(listener);
		try
		{
			for (var i = 0; i < 2; i++)
			{
				using (new PerfTimer(TimeSpan.FromSeconds(10), 2, nameof(LoggingTests), "perf"))
					Thread.Sleep(30);
				Thread.Sleep(30);
			}
		}
		finally
		{
			Trace.Listeners.Remove(listener);
		}

		var line = Assert.Single(lines, l => l.Contains("LoggingTests.PerfTimer_"));
		var total = double.Parse(Regex.Match(line, @"Total: ([\d.,]+)s").Groups[1].Value.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
		Assert.Contains("Count: 2", line);
		Assert.InRange(total, 0.05, 1);
	}

	private sealed class DelegateListener(List<string> lines) : TraceListener
	{
		public override void Write(string? message) { }

		public override void WriteLine(string? message)
		{
			lock (lines)
				lines.Add(message ?? "");
		}
	}
#endif
}
