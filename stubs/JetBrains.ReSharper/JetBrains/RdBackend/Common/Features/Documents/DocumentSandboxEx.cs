// Stands in for the IDE's check that a document is a sandbox (has no file behind it).
using JetBrains.DocumentModel;

namespace JetBrains.RdBackend.Common.Features.Documents;

public static class DocumentSandboxEx
{
  public static bool IsSandbox(this IDocument document) => document.Location == null;
}
