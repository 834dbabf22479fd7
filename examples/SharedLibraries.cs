#:project ../003_PrilarelModelShared
// Calls the shared models (003), which build on the core parts (001, 002).
using Prilarel.Model.Shared;

// A session from Friday 17:00 to Monday 09:30 wraps over the week end.
var session = new JsonSession { StartDayOfWeek = DayOfWeek.Friday, StartTimeOfDay = new(17, 0), EndDayOfWeek = DayOfWeek.Monday, EndTimeOfDay = new(9, 30) };
var range = session.ToValueRange();
foreach (var (day, time) in new[] { (DayOfWeek.Sunday, new TimeOnly(12, 0)), (DayOfWeek.Tuesday, new TimeOnly(12, 0)) })
    Console.WriteLine($"Session {range} contains {day} {time:HH:mm}: {range.Contains(JsonSession.GetComparisonValue(day, time), true)}");

ValueRange<int> hours = new(3, 5), wrapped = new(22, 2);
Console.WriteLine($"{hours} intersected with 2 - 8: {string.Join(" | ", hours.Intersect(new(2, 8)))}");
Console.WriteLine($"{wrapped} intersected with 0 - 5: {string.Join(" | ", wrapped.Intersect(new(0, 5)))}");
Console.WriteLine($"{wrapped} united with 20 - 24: {string.Join(" | ", wrapped.Union(new(20, 24)))}");
Console.WriteLine($"2 - 8 except 5 - 10: {string.Join(" | ", new ValueRange<int>(2, 8).Except(new(5, 10)))}");
