// Stands in for the IDE's store of the solution's tests.
using System;

namespace JetBrains.ReSharper.UnitTestFramework.Persistence;

public interface IUnitTestElementRepository
{
}
