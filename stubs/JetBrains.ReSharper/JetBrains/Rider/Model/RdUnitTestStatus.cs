// Stands in for the IDE's protocol model of a test's result status.

namespace JetBrains.Rider.Model;

public enum RdUnitTestStatus
{
  Unknown,
  Success,
  Failed,
  Ignored
}
