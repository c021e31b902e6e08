// Stands in for the IDE's action running the tests of the user's context in every target framework of their projects.
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public abstract class UnitTestRunInAllTargetFrameworksBase : UnitTestRunFromContextAction
{
}
