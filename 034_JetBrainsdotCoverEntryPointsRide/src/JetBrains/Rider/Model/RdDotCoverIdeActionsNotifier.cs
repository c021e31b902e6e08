// The frontend's notices of user actions: a save, and run configurations starting and ending.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverIdeActionsNotifier : RdReflectionBindableBase
  {
    public RdSignal<Unit> SaveActionPerformed { get; }

    public RdSignal<Unit> ProcessStartScheduled { get; }

    public RdSignal<Unit> ProcessFinished { get; }

    public RdSignal<Unit> ProcessTerminated { get; }
  }
}
