// Stands in for the lifetimes library's LifetimeStatus: the stages a lifetime passes through.
namespace JetBrains.Lifetimes
{
  public enum LifetimeStatus
  {
    Alive,
    Canceling,
    Terminating,
    Terminated
  }
}
