// Stands in for the IDE's unit test (a test method or class) in a project.
using JetBrains.ProjectModel;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Elements;

public interface IUnitTestElement
{
  int Id { get; }

  string ShortName { get; }

  IUnitTestProvider Provider { get; }

  IProject Project { get; }

  TargetFrameworkId TargetFrameworkId { get; }
}
