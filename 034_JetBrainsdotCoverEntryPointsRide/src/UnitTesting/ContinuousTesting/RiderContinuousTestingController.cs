/*
 * Adapts the shared continuous-testing controller to Rider and turns continuous-testing modes into
 * descriptors for the Rider protocol model. The controller passes all of its dependencies to the
 * base class. Its only addition is the build-request settings, which take the build tool version
 * from the Rider solution toolset. The extension class looks up a themed icon for each dotCover
 * mode, transforms it through the icon host, and packs it with the mode's id and display name.
 */
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.dotCover.EntryPoints.Legacy.EvaluationTracker.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Filtering.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Model.Interface.Statistics;
using JetBrains.dotCover.Resources;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.BuildTools;
using JetBrains.ProjectModel.Features.SolutionBuilders;
using JetBrains.RdBackend.Common.Features.Toolset;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ContinuousTesting
{
    /// <summary>
    /// Created on demand per solution; beyond the base controller, its only extra state is the
    /// Rider toolset.
    /// </summary>
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    internal class RiderContinuousTestingController : ContinuousTestingController
    {
        private readonly RiderSolutionToolset myRiderSolutionToolset;

        public RiderContinuousTestingController(Lifetime lifetime, ILogger logger,
            IEnumerable<IContinuousTestingTrigger> triggers,
            ISolutionBuilder solutionBuilder, IContinuousTestingOwnBuildsRegistry ownBuildsRegistry,
            IEnumerable<IContinuousTestingBuildHelper> buildHelpers, IFiltersProvider filtersProvider,
            ISolutionCoverageWorkspaceController workspaceController,
            ISolutionCoverageMissingCoverageInfoTracker missingCoverageInfoTracker,
            SolutionDocumentChangesService documentChangesService,
            ISolutionCoverageThreading solutionCoverageThreading, IEvaluationTrackerFacade evaluationTrackerFacade,
            RiderSolutionToolset riderSolutionToolset, ISettingsStore settingsStore, IUnitTestingFacade unitTestingFacade,
            ContinuousTestingStartAssistant startAssistant, IDotCoverStatistics statistics)
            : base(lifetime, logger, triggers, solutionBuilder, ownBuildsRegistry, buildHelpers, filtersProvider,
                workspaceController, missingCoverageInfoTracker, documentChangesService, solutionCoverageThreading,
                evaluationTrackerFacade, settingsStore, unitTestingFacade, startAssistant, statistics)
        {
            myRiderSolutionToolset = riderSolutionToolset;
        }

        /// <summary>
        /// Called by the base controller when it asks for a solution build; a build with nothing to
        /// compile goes on with a warning, and restore output is not redirected.
        /// </summary>
        protected override SolutionBuilderRequestAdvancedSettings GetAdvancedBuildRequestSettings()
        {
            // The toolset may report no build tool, in which case an empty Version2 is passed on.
            IBuildTool buildTool = myRiderSolutionToolset.GetBuildTool();
            Version2 buildToolVersion = buildTool != null ? buildTool.Version : new Version2(); // Treated as "default" value

            return new SolutionBuilderRequestAdvancedSettings(buildToolVersion,
                warnAndContinueIfThereAreNoProjectsToBuild: true,
                redirectRestoreOutput: false,
                additionalGlobalProperties: null,
                additionalCommandLineArguments: null);
        }
    }

    internal static class RiderContinuousTestingModeExtensions
    {
        /// <summary>
        /// All three dotCover modes map to one shared icon id; a mode missing from this map gets a
        /// descriptor with a null icon.
        /// </summary>
        private static readonly IReadOnlyDictionary<ContinuousTestingMode, IconId> ourIcons = new Dictionary<ContinuousTestingMode, IconId>
        {
            { DotCoverContinuousTestingModes.RunAll, DotCoverThemedIcons.Unknown.Id },
            { DotCoverContinuousTestingModes.RunNewAndOutdated, DotCoverThemedIcons.Unknown.Id },
            { DotCoverContinuousTestingModes.CoverNewAndOutdated, DotCoverThemedIcons.Unknown.Id }
        };

        /// <summary>
        /// Builds the protocol descriptor for a mode; the icon goes through the icon host only when
        /// the map has an entry, so RunAll yields a transformed icon while any other mode yields
        /// null.
        /// </summary>
        public static RdContinuousTestingModeDescriptor ToRd(
            this ContinuousTestingMode continuousTestingMode, IconHost iconHost)
        {
            IconModel icon = ourIcons.TryGetValue(continuousTestingMode, out IconId iconId)
                ? iconHost.Transform(iconId)
                : null;
            return new RdContinuousTestingModeDescriptor(
                continuousTestingMode.Id, continuousTestingMode.PresentableName, icon);
        }
    }
}
