/*
 * Shows the tests that cover a coverage node or an editor location as a popup in the frontend. For
 * a coverage node, the test ids are fetched asynchronously from the reverse coverage provider on
 * the shell task factory. They are then handed to the popups host with a title built from the
 * entity's kind and name, and the test list is collected only when the host invokes the supplied
 * callback. When coverage details are already known, the popup opens at once with the document's
 * file name and start offset.
 */
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CoveringTestsPopup;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.CoverageTreeReverseCoverage;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ReverseCoverage
{
  [SnapshotPresentationComponent(Instantiation.DemandAnyThreadSafe)]
  internal class RiderTestViewer : TestViewerBase
  {
    private readonly IRiderCoveringTestsPopupsHost myPopupsHost;
    private readonly ICoverageTreeReverseCoverageProvider myReverseProvider;



    /// <summary>
    /// The base gets the session and element repositories from the presentation context, and the
    /// popups host comes from the same context.
    /// </summary>
    public RiderTestViewer(IShellLocks shellLocks, ICoverageTreeReverseCoverageProvider reverseProvider,
      IWorkspacePresentationContext presentationContext) : base(
      presentationContext.GetValue<IUnitTestSessionRepository>(), presentationContext.GetValue<IUnitTestElementRepository>(),
      shellLocks)
    {
      myReverseProvider = reverseProvider.AssertNotNull(nameof(reverseProvider));
      myPopupsHost = presentationContext.GetValue<IRiderCoveringTestsPopupsHost>();
    }



    public override void ShowTestsInCoverageTree(CoveredEntityInfo entityInfo, CoverageNodeId coverageNodeId, DocumentInfo documentInfo, PopupWindowContextSource popupContextSource)
    {
      ShellLocks.Tasks.Factory.StartNew(async () =>
      {
        // Awaited without returning to the captured context, so the popup call below runs on
        // whatever thread the lookup completes on.
        IEnumerable<UnitTestSessionTestId> sessionTestIds = await myReverseProvider.GetTestsCoveringNode(coverageNodeId).ConfigureAwait(false);

        // CollectTests is wrapped in a callback, so tests are resolved only when the host asks for
        // them.
        myPopupsHost.ShowPopupWithContext(GetEntityName(entityInfo),
          new RdUnitTestCoveragePopupWindowContext(coverageNodeId.Value),
          () => CollectTests(Lifetime.Eternal, sessionTestIds));
      });
    }



    public override void ShowTestsInEditor(
      CoveredEntityInfo entityInfo, CoverageNodeId coverageNodeId, DocumentInfo documentInfo,
      PopupWindowContextSource popupContextSource)
    {
      ShellLocks.Tasks.Factory.StartNew(async () =>
      {
        IEnumerable<UnitTestSessionTestId> sessionTestIds = await myReverseProvider.GetTestsCoveringNode(coverageNodeId).ConfigureAwait(false);

        // With no document info, -1 is passed as the offset.
        myPopupsHost.ShowPopupInEditor(GetEntityName(entityInfo), documentInfo?.Range.StartOffset.Offset ?? -1, () => CollectTests(Lifetime.Eternal, sessionTestIds));
      });
    }



    public override void ShowTestsInEditor(IUnitTestsCoverageDetails coverageDetails, DocumentInfo documentInfo,
      PopupWindowContextSource popupContextSource)
    {
      myPopupsHost.ShowPopupInEditor(documentInfo.Filename, documentInfo.Range.StartOffset.Offset, coverageDetails.GetCoveringTests);
    }



    private static string GetEntityName(CoveredEntityInfo entityInfo)
    {
      // For example, kind "Method" with name "Foo" gives "Method Foo", while a null, empty or
      // whitespace name gives just "Method".
      return !string.IsNullOrWhiteSpace(entityInfo.Name)
        ? entityInfo.Kind + " " + entityInfo.Name
        : entityInfo.Kind;
    }
  }
}
