// Stands in for the protocol framework's IRdTask: the pending outcome of a remote call, set once.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rd.Tasks
{
  public interface IRdTask<T>
  {
    IViewableProperty<RdTaskResult<T>> Result { get; }
  }
}
