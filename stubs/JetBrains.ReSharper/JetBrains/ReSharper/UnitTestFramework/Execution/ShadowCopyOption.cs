// Stands in for the IDE's shadow-copy modes of test assemblies.

namespace JetBrains.ReSharper.UnitTestFramework.Execution;

public enum ShadowCopyOption
{
  Off,
  Copy
}
