// Stands in for the IDE's access to an open solution's document host.
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Documents;

namespace JetBrains.RdBackend.Common.Features;

public static class SolutionDocumentHostEx
{
  public static IDocumentHost GetDocumentHost(this ISolution solution) => solution.GetComponent<IDocumentHost>();
}
