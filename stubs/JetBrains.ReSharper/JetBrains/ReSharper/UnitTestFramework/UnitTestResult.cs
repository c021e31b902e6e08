// Stands in for the IDE's result of a test in a session.

namespace JetBrains.ReSharper.UnitTestFramework;

public sealed class UnitTestResult
{
  public UnitTestResult(UnitTestStatus status, bool outdated, string shortMessage)
  {
    Status = new UnitTestResultStatus(status);
    Outdated = outdated;
    ShortMessage = shortMessage;
  }

  public UnitTestResultStatus Status { get; }

  public bool Outdated { get; }

  public string ShortMessage { get; }
}
