/*
 * Creates the process control-flow model extension container on the solution model, using a fixed
 * protocol name and a main-thread lifetime.
 */
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  public sealed class DpaRiderProcessControlFlowModelExtContainer : BaseProcessControlFlowModelExtContainer
  {
    public DpaRiderProcessControlFlowModelExtContainer([NotNull] SolutionModel solutionModel, MainThreadLifetime lifetime)
      : base("JetBrains.DPA.Protocol.Backend", solutionModel, lifetime)
    {
    }
  }
}
