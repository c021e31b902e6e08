// Stands in for the IDE's test framework provider (e.g. a test framework's adapter).
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework;

public interface IUnitTestProvider
{
  bool IsSupported(IHostProvider hostProvider, IProject project, TargetFrameworkId targetFrameworkId);
}
