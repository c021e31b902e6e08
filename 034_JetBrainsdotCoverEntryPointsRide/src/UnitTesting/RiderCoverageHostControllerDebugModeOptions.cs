/*
 * Supplies the coverage host controller's debug-mode options in a solution, registered to hide
 * DefaultCoverageHostControllerDebugModeOptions. The constructor binds a property to the
 * application-wide diagnostics setting for keeping intermediate results, tied to the given
 * lifetime.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.HostProvider;
using JetBrains.dotCover.Model.Settings;
using JetBrains.ProjectModel;
using JetBrains.Util.Extension;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting
{
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    public class RiderCoverageHostControllerDebugModeOptions : ICoverageHostControllerDebugModeOptions,
        IHideImplementation<DefaultCoverageHostControllerDebugModeOptions>
    {
        private readonly IProperty<bool> myKeepIntermediateData;

        public RiderCoverageHostControllerDebugModeOptions(JetBrains.Lifetimes.Lifetime lifetime,
                                                           ISettingsStore settingsStore)
        {
            myKeepIntermediateData = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide)
                                                  .GetValueProperty<DiagnosticsSettingsKey, bool>(lifetime,
                DiagnosticsSettingsKey.KeepIntermediateResultsExpression);
        }

        /// <summary>
        /// Reads the bound property on each access, so a changed setting is seen without recreating
        /// the component.
        /// </summary>
        public bool KeepIntermediateData => myKeepIntermediateData.Value;
    }
}
