// Stands in for the IDE's store of unit test sessions.
using System;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Persistence;

public interface IUnitTestSessionRepository
{
  IUnitTestSession? GetById(Guid id);
}
