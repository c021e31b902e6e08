// Stands in for the lifetimes library's LifetimeTerminationTimeoutKind: how long termination waits for running executions.
namespace JetBrains.Lifetimes
{
  public enum LifetimeTerminationTimeoutKind
  {
    Default,
    Short,
    Long,
    ExtraLong
  }
}
