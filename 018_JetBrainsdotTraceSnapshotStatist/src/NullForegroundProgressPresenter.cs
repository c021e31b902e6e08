/*
 * Supplies a shell component for the foreground progress presenter interface whose methods are
 * empty, so any operation or indicator passed in is accepted and nothing is shown.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Common.Util;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.dotTrace.SnapshotStatistics.ShellComponents
{
    [ShellComponent]
    public class NullForegroundProgressPresenter : IForegroundProgressPresenter
    {
        public void ShowOperationProgress(IAsyncOperation asyncOperation)
        {
            
        }

        /// <summary>
        /// The lifetime is unused, so nothing here needs cleanup when it ends.
        /// </summary>
        public void InjectProgressIndicator(Lifetime lifetime, IProgressIndicator progress)
        {
            
        }
    }
}
