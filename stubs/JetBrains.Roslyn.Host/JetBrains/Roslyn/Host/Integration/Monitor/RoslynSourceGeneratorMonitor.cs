// Stands in for the worker library's monitor of source generators: running while the worker's generated files are being taken in.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynSourceGeneratorMonitor
{
  public enum Status
  {
    None,
    Evaluating,
    Running
  }

  public Status GeneratorsStatus { get; private set; }

  public ISignal<Unit> GeneratorsStatusChanged { get; } = new Signal<Unit>();

  public void SetStatus(Status status)
  {
    GeneratorsStatus = status;
    GeneratorsStatusChanged.Fire(Unit.Instance);
  }
}
