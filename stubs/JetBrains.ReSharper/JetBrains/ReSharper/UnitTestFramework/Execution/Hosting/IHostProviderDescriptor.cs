// Stands in for the IDE's presentation of a test run host.
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public interface IHostProviderDescriptor
{
  string ID { get; }

  int Priority { get; }

  IHostProvider Provider { get; }

  IconId Icon { get; }

  string Format { get; }

  string ShortText { get; }
}
