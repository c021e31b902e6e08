// Stands in for the profiler and coverage IDE libraries' cache of open documents' checksums.
using System;
using JetBrains.DocumentModel;

namespace JetBrains.Common.Ide.Core.DocumentsMarkup;

public interface IDocumentChecksumsCache
{
  /// <summary>The checksum of the document's current text by the algorithm the debug info names.</summary>
  byte[] GetOrCalculateChecksum(IDocument document, Guid algorithmId);
}
