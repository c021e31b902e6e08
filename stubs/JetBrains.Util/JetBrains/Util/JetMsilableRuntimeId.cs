// Stands in for the platform's runtime id that may also be "any" (MSIL): here always a concrete runtime.

namespace JetBrains.Util;

public sealed record JetMsilableRuntimeId(JetRuntimeId RuntimeId)
{
  public override string ToString() => RuntimeId.ToString();
}
