// Stands in for the profiler libraries' message of snapshot processing: one of its parts is set, after its type.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public sealed record Message(MessageType Type)
{
  public InfoMessage InfoMessage { get; init; }
  public WarningMessage WarningMessage { get; init; }
  public ErrorMessage ErrorMessage { get; init; }
  public CaughtExceptionMessage CaughtException { get; init; }
}
