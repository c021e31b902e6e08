// Stands in for the platform's choice of what a lookup does when it finds nothing: throw, or log and go on.
using System;
using JetBrains.Util;

namespace JetBrains.Diagnostics;

public sealed class OnError
{
  private readonly Action<string> myReport;

  private OnError(Action<string> report) => myReport = report;

  public static OnError Throw { get; } = new(message => throw new InvalidOperationException(message));

  public static OnError Ignore { get; } = new(_ => { });

  public static OnError Verbose(ILogger logger) => new(logger.Verbose);

  public void Report(string message) => myReport(message);
}
