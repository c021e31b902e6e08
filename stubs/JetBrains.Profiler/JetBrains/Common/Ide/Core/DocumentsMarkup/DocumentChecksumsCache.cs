// Stands in for the profiler and coverage IDE libraries' cache of open documents' checksums: the hash of the document's text (UTF-8) by the debug info's algorithm.
using System;
using System.Security.Cryptography;
using System.Text;
using JetBrains.DocumentModel;

namespace JetBrains.Common.Ide.Core.DocumentsMarkup;

public class DocumentChecksumsCache : IDocumentChecksumsCache
{
  // The algorithm ids portable debug info gives its documents' checksums.
  private static readonly Guid ourSha256 = new("8829d00f-11b8-4213-878b-770e8597ac16");
  private static readonly Guid ourSha1 = new("ff1816ec-aa5e-4d10-87f7-6f4963833460");
  private static readonly Guid ourMd5 = new("406ea660-64cf-4c82-b6f0-42d48172a799");

  /// <summary>The hash of the text as it is now (the text may change, so it is not kept); empty for an unknown algorithm.</summary>
  public byte[] GetOrCalculateChecksum(IDocument document, Guid algorithmId)
  {
    var text = Encoding.UTF8.GetBytes(document.GetText());
    if (algorithmId == ourSha256) return SHA256.HashData(text);
    if (algorithmId == ourSha1) return SHA1.HashData(text);
    return algorithmId == ourMd5 ? MD5.HashData(text) : Array.Empty<byte>();
  }
}
