// Stands in for the coverage engine's access to the IDE's unit testing: covered runs go through the Cover host.
using System.Collections.Generic;
using JetBrains.dotCover.EntryPoints.Common.UnitTesting;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class UnitTestingFacade : IUnitTestingFacade
{
  public UnitTestLaunch RunCovered(IUnitTestSession session, IReadOnlyList<IUnitTestElement> tests) =>
    UnitTestLauncher.Instance.Launch(session, tests, UnitTestHost.Instance.GetProvider(DotCoverHostProvider.ProviderId)!, _ => { });
}
