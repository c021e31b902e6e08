/*
 * Mirrors whether Roslyn is enabled in settings to the frontend and applies the frontend's toggle
 * requests. The settings value flows into the RoslynEnabledInSettings property for the lifetime.
 * The ToggleRoslynEnabledInSettings signal hands each value it carries to SetRoslynEnabled.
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
    public class RoslynEnabledInSettingsPresenter : BasePresenter
    {
        public RoslynEnabledInSettingsPresenter(Lifetime lifetime, SolutionModel solutionModel,
            RoslynEnabledInSettings enabledInSettings) : base(solutionModel)
        {
            enabledInSettings.EnabledInSettings.FlowInto(lifetime, FrontendModel.RoslynEnabledInSettings);
            // The signal's payload is passed to SetRoslynEnabled as is.
            FrontendModel.ToggleRoslynEnabledInSettings.Advise(lifetime, enabledInSettings.SetRoslynEnabled);
        }
    }
}
