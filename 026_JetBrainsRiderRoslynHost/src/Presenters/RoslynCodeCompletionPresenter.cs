/*
 * Keeps the preferred-completion setting in step between the backend settings and the frontend.
 * The backend value flows into the frontend property for the lifetime. The frontend's
 * PreferRoslynCompletionSettings signal writes requested values back through
 * SetCompletionPreferred.
 */
using System.Runtime.CompilerServices;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Presenters.Base;
using JetBrains.ReSharper.Daemon.SolutionAnalysis;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Roslyn.Host.Integration.Settings;

namespace JetBrains.Rider.Roslyn.Host.Presenters
{
    [SolutionComponent]
    public class RoslynCodeCompletionPresenter : BasePresenter
    {
        public RoslynCodeCompletionPresenter(Lifetime lifetime, SolutionModel solutionModel,
            RoslynCompletionPreferredSettings roslynCompletionPreferredSettings) : base(solutionModel)
        {
            roslynCompletionPreferredSettings.CompletionPreferredSettings.FlowInto(
                lifetime, FrontendModel.IsRoslynCompletionPreferredSettings);
            // Changes that start in the frontend arrive on this signal, not through the property
            // that FlowInto feeds.
            FrontendModel.PreferRoslynCompletionSettings.Advise(lifetime, roslynCompletionPreferredSettings.SetCompletionPreferred);
        }
    }
}
