using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// What the frontend tells the backend of a process it started or attached to.
  /// </summary>
  public sealed class ProcessListenerModel : RdReflectionBindableBase
  {
    public ProcessListenerModel() : base(true)
    {
    }

    public RdSignal<ProcessStartedArgs> StartNotified { get; }
    public RdSignal<Unit> ProcessNotStarted { get; }
    public RdSignal<bool> ProcessWillTerminate { get; }
    public RdSignal<int> ProcessTerminated { get; }
  }
}
