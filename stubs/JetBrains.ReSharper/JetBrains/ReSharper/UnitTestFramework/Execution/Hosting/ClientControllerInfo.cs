// Stands in for the IDE's description of a controller loaded into the test runner.

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public sealed class ClientControllerInfo
{
  public ClientControllerInfo(string codeBase, string typeName, string[] probingPaths)
  {
    CodeBase = codeBase;
    TypeName = typeName;
    ProbingPaths = probingPaths;
  }

  public string CodeBase { get; }

  public string TypeName { get; }

  public string[] ProbingPaths { get; }
}
