// Stands in for the profiler libraries' presenter of foreground operation progress.
using JetBrains.Application.Progress;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util;

public interface IForegroundProgressPresenter
{
  void ShowOperationProgress(IAsyncOperation asyncOperation);
  void InjectProgressIndicator(Lifetime lifetime, IProgressIndicator progress);
}
