// Stands in for the profiler libraries' texts of snapshot processing's messages.
using JetBrains.DotTrace.DalInterface.Timeline.Processing;

namespace JetBrains.DotTrace.Features.Processing.Timeline;

public static class CommonMessagePresenters
{
  public static string PresentWarning(WarningMessage message) => message.Text;

  public static string PresentCaughtException(CaughtExceptionMessage message) => $"{message.Exception.GetType().Name}: {message.Exception.Message}";
}
