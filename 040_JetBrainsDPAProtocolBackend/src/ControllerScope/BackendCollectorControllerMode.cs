/*
 * Exposes the current collector controller mode from the solution's CollectorControllerMode
 * property to core collector code.
 */
using DPA.Core.DataCollector;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;

namespace JetBrains.DPA.Protocol.Backend.ControllerScope
{
  [UsedImplicitly]
  public class BackendCollectorControllerMode : ICollectorControllerMode
  {
    private DpaProtocolSolution Solution { get; }

    public BackendCollectorControllerMode(DpaProtocolSolution solution)
    {
      Solution = solution;
    }

    /// <summary>
    /// Reads the property on every access, so later changes are visible.
    /// </summary>
    public CollectorControllerMode Mode => Solution.CollectorControllerMode.Value;
  }
}
