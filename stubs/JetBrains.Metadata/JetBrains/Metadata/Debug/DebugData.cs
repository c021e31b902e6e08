// Stands in for the metadata reader's debug data of a PDB: its documents and methods.
using System;
using System.Linq;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug
{
  public class DebugData
  {
    public DebugData(DebugDocument[] documents, DebugMethod[] methods)
    {
      Documents = documents;
      Methods = methods;
    }

    public DebugDocument[] Documents { get; }
    public DebugMethod[] Methods { get; }

    /// <summary>The method of that token; null when the data has none.</summary>
    public DebugMethod TryGetMethod(MetadataToken token) => Methods.FirstOrDefault(method => method.Token.Value == token.Value);

    /// <summary>The document of that file; null when the data has none.</summary>
    public DebugDocument TryGetDocument(FileSystemPath path) =>
      Documents.FirstOrDefault(document => string.Equals(document.URL, path.FullPath, StringComparison.OrdinalIgnoreCase));
  }
}
