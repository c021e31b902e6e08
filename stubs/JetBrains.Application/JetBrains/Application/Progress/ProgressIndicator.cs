// Stands in for the host platform's progress indicator: the task's name, step and fraction done as watchable properties, and its cancel.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Progress;

public class ProgressIndicator : IProgressIndicator
{
  public ProgressIndicator(Lifetime lifetime)
  {
  }

  public IProperty<string> TaskName { get; } = new Property<string>("TaskName");

  public IProperty<string> StepName { get; } = new Property<string>("StepName");

  public IProperty<double> Fraction { get; } = new Property<double>("Fraction");

  public bool IsCanceled { get; private set; }

  public void Cancel() => IsCanceled = true;
}
