// Stands in for the coverage engine's viewer of the tests covering a code element; the IDE's plug-in shows them.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.PopupLayout;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public abstract class TestViewerBase
{
  private readonly IUnitTestSessionRepository mySessionRepository;

  protected TestViewerBase(IUnitTestSessionRepository sessionRepository, IUnitTestElementRepository elementRepository, IShellLocks shellLocks)
  {
    mySessionRepository = sessionRepository;
    ShellLocks = shellLocks;
  }

  protected IShellLocks ShellLocks { get; }

  public abstract void ShowTestsInCoverageTree(CoveredEntityInfo entityInfo, CoverageNodeId coverageNodeId, DocumentInfo documentInfo, PopupWindowContextSource popupContextSource);

  public abstract void ShowTestsInEditor(CoveredEntityInfo entityInfo, CoverageNodeId coverageNodeId, DocumentInfo documentInfo, PopupWindowContextSource popupContextSource);

  public abstract void ShowTestsInEditor(IUnitTestsCoverageDetails coverageDetails, DocumentInfo documentInfo, PopupWindowContextSource popupContextSource);

  /// <summary>The tests of the ids, each with its session; ids of sessions or tests no longer known are left out.</summary>
  protected IEnumerable<Pair<IUnitTestElement, IUnitTestSession>> CollectTests(Lifetime lifetime, IEnumerable<UnitTestSessionTestId> sessionTestIds)
  {
    foreach (var group in sessionTestIds.GroupBy(id => id.SessionId))
    {
      if (!lifetime.IsAlive || mySessionRepository.GetById(group.Key) is not { } session) continue;
      foreach (var element in session.Elements.Where(e => group.Any(id => id.ElementId == e.Id)))
        yield return Pair.Of(element, session);
    }
  }
}
