// Stands in for the coverage engine's id of a test in a unit test session.
using System;

namespace JetBrains.dotCover.Workspace.Contract.UnitTesting;

public sealed record UnitTestSessionTestId(Guid SessionId, int ElementId);
