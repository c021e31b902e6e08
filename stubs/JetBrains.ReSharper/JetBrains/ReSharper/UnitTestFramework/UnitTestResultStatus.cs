// Stands in for the IDE's recorded status of a test's result.

namespace JetBrains.ReSharper.UnitTestFramework;

public sealed class UnitTestResultStatus
{
  private readonly UnitTestStatus myStatus;

  public UnitTestResultStatus(UnitTestStatus status) => myStatus = status;

  public UnitTestStatus GetResultStatus() => myStatus;

  public override string ToString() => myStatus.ToString();
}
