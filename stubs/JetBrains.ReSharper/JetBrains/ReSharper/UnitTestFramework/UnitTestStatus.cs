// Stands in for the IDE's result status of a test.

namespace JetBrains.ReSharper.UnitTestFramework;

public enum UnitTestStatus
{
  Unknown,
  Success,
  Failed,
  Ignored
}
