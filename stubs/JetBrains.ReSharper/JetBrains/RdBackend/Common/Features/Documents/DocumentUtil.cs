// Stands in for the IDE's document helpers: the path value of a document key (here the key is the path).
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.Documents;

public static class DocumentUtil
{
  public static string GetDocumentPathValue(ISolution solution, string key) => key;
}
