// Stands in for the out-of-process UI framework's holder of a UI process's frontend model, an extension of the open solution under the process's name.
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Backend;

public abstract class BaseProcessControlFlowModelExtContainer
{
  protected BaseProcessControlFlowModelExtContainer(string processName, SolutionModel solutionModel, Lifetime lifetime) =>
    ProcessControlFlow = solutionModel.CurrentSolution.GetOrCreateExtension(processName, () => new ProcessControlFlowModel());

  public ProcessControlFlowModel ProcessControlFlow { get; }
}
