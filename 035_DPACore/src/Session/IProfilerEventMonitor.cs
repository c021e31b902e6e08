/*
 * Exposes a read-only observable flag telling whether a DPA disable has been requested.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.Session
{
  public interface IProfilerEventMonitor
  {
    IReadonlyProperty<bool> IsDpaDisableRequested { get; }
  }
}
