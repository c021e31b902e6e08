// Stands in for the host platform's component instantiation modes.

namespace JetBrains.Application.Parts;

public enum Instantiation
{
  LegacyDefault,
  DemandAnyThreadSafe,
  DemandAnyThreadUnsafe,
  DemandAnyThreadExclusiveUnsafe,
  ContainerAsyncAnyThreadSafe,
  ContainerAsyncPrimaryThread,
  ContainerAsyncPrimaryThenSecondary,
  ContainerAsyncReadyButNotOpened
}
