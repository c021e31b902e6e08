// Stands in for the IDE's unit testing services of a solution; the sessions are the launcher's here.
using System;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Initialization;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.UI.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Session;

[SolutionComponent]
public class UnitTestingServices : IUnitTestingInitializationAwaiter, IUnitTestElementRepository, IUnitTestSessionRepository, IUnitTestSessionConductor, IUnitTestSessionManager
{
  public IUnitTestSession? GetById(Guid id) => null;
}
