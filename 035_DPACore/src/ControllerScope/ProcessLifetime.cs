/*
 * Pairs a lifetime for a monitored process with an observable process id. Two constructors adopt
 * an existing lifetime and the id already recorded in the start info. The third builds a child
 * lifetime that ends on the first not-started, terminated or will-terminate event, and fills in
 * the id later if it is not yet known.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using DPA.Core.Processing.Impl.ProcessTree;

namespace DPA.Core.ControllerScope
{
  public class ProcessLifetime
  {
    public Lifetime Lifetime { get; }

    public IProperty<int?> ProcessId { get; } = new Property<int?>(nameof(ProcessId));

    /// <summary>
    /// The process id is copied once here, so later changes to the start info are not seen.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public ProcessLifetime(Lifetime processLifetime, ProcessStartInfo startInfo)
    {
      ProcessId.Value = startInfo.ProcessId;
      Lifetime = processLifetime;
    }

    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    public ProcessLifetime(MonitoringProcessInfo info)
    :this(info.Lifetime, info.ProcessStartInfo)
    {
    }

    public ProcessLifetime(Lifetime parentLifetime, int? processId, IProcessListenerEvents processListenerEvents)
    {
      // The child lifetime also ends whenever the parent ends.
      var processLifetimeDefinition = Lifetime.Define(parentLifetime, "ProcessLifetime");
      // Subscribing on the intersection drops all three handlers once either lifetime ends, so a
      // later event cannot dispose the definition a second time.
      processListenerEvents.ProcessNotStarted.Advise(parentLifetime.Intersect(processLifetimeDefinition.Lifetime), _ => processLifetimeDefinition.Dispose());
      processListenerEvents.ProcessTerminated.Advise(parentLifetime.Intersect(processLifetimeDefinition.Lifetime), _ => processLifetimeDefinition.Dispose());
      processListenerEvents.ProcessWillTerminate.Advise(parentLifetime.Intersect(processLifetimeDefinition.Lifetime), _ => processLifetimeDefinition.Dispose());
      Lifetime = processLifetimeDefinition.Lifetime;

      ProcessId.Value = processId;
      if (!processId.HasValue)
      {
        // This is subscribed on the parent lifetime, so a start notification arriving after the
        // process lifetime has ended still updates ProcessId.
        processListenerEvents.StartNotified.Advise(parentLifetime, x => ProcessId.Value = x.processId);
      }
    }
  }
}
