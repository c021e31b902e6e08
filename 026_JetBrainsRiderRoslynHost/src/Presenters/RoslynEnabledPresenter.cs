/*
 * Publishes the monitor's enabled state to the frontend RoslynEnabled property. It does so once
 * directly at construction, then again after every EnabledChanged event for the lifetime.
 */
using System.Runtime.CompilerServices;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Presenters.Base;
using JetBrains.ReSharper.Daemon.SolutionAnalysis;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Integration.Monitor;

namespace JetBrains.Rider.Roslyn.Host.Presenters
{
    [SolutionComponent]
    public class RoslynEnabledPresenter : BasePresenter
    {
        public RoslynEnabledPresenter(Lifetime lifetime, SolutionModel solutionModel,
            RoslynEnabledMonitor roslynEnabledMonitor) : base(solutionModel)
        {
            roslynEnabledMonitor.EnabledChanged.Advise(lifetime, _ =>
            {
                // Enabled is read when the queued action runs, not when the event fired, so the
                // frontend receives the state current at that moment; the event argument is
                // ignored.
                QueueInRdScheduler(() => FrontendModel.RoslynEnabled.Value = roslynEnabledMonitor.Enabled);
            });
            FrontendModel.RoslynEnabled.Value = roslynEnabledMonitor.Enabled;
        }
    }
}
