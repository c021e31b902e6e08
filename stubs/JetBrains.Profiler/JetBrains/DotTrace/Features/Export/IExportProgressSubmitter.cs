// Stands in for the profiler libraries' place where an export shows its progress.
using JetBrains.Application.Progress;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.Export;

public interface IExportProgressSubmitter
{
  void AddProgress(Lifetime lifetime, IProgressIndicatorModel progress);
  bool CanAddProgress();
}
