// Stands in for the IDE's notice of a test result that changed.
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework;

public sealed record UnitTestResultEventArgs(IUnitTestSession Session, IUnitTestElement Element, UnitTestResult Result);
