// Stands in for the IDE's description of the runtime a test run uses.

namespace JetBrains.ReSharper.UnitTestFramework.Execution;

public interface IRuntimeDescriptor
{
}
