/*
 * Restarts the Roslyn worker process whenever the frontend fires its RestartRoslynWorker signal.
 * The subscription is made in the constructor, lasts for the given lifetime, and ignores the
 * signal's payload.
 */
using System.Runtime.CompilerServices;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Presenters.Base;
using JetBrains.ReSharper.Daemon.SolutionAnalysis;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host;

namespace JetBrains.Rider.Roslyn.Host.Presenters
{
    [SolutionComponent]
    [ZoneMarker(typeof(SweaZone))]
    public class RestartRoslynWorkerPresenter : BasePresenter
    {
        public RestartRoslynWorkerPresenter(Lifetime lifetime, SolutionModel solutionModel, 
            RoslynWorkerHost workerHost)
            : base(solutionModel)
        {

            // Nothing here merges repeated firings, so each one makes its own RestartProcess call.
            FrontendModel.RestartRoslynWorker.Advise(lifetime, _ =>
            {
                workerHost.RestartProcess();
            });
        }
    }
}
