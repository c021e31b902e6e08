// Stands in for the IDE's usage statistics logger: it keeps the events logged in this process and sends nothing.
using System.Collections.Generic;
using JetBrains.Application;

namespace JetBrains.UsageStatistics.FUS.EventLog.Fus;

[ShellComponent]
public class FeatureUsageLogger
{
  public List<string> Logged { get; } = new();

  public void Log(string groupId, string eventId, IReadOnlyList<object?> values) =>
    Logged.Add($"{groupId}.{eventId}({string.Join(", ", values)})");
}
