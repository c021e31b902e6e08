// Stands in for the host platform's requirements on how components derived from a type are created.

namespace JetBrains.Application.Parts;

public enum InstantiationRequirement
{
  NeedsInternal,
  DemandAnyThread,
  DeadlockSafe
}
