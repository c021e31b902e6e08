// Stands in for the IDE backend's log of messages from its helper processes: writes them to its logger and keeps them for the log view.
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Diagnostics;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model.Loggers;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Rider.Backend.Features.Loggers;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class LoggerHost
{
  private static readonly ILogger ourLogger = Logger.GetLogger(typeof(LoggerHost));
  private readonly List<(string Message, LogEntryType Type)> myEntries = new();

  public void Message(string message, LogEntryType type)
  {
    lock (myEntries) myEntries.Add((message, type));
    if (type == LogEntryType.Error) ourLogger.Error(message);
    else ourLogger.Info(message);
  }

  public IReadOnlyList<(string Message, LogEntryType Type)> Entries
  {
    get
    {
      lock (myEntries) return myEntries.ToArray();
    }
  }
}
