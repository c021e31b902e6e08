/*
 * Holds a document's id, URL and checksum together with the identifier of the algorithm that
 * produced it. The checksum may be null. The three-argument constructor sets the id to
 * DocumentId.Empty.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  public class Document
  {
    public DocumentId Id { get; }

    public string Url { get; }

    public Guid ChecksumAlgorithmId { get; }

    [CanBeNull]
    public byte[] Checksum { get; }

    public Document(DocumentId id, string url, Guid checksumAlgorithmId, [CanBeNull] byte[] checksum)
    {
      Id = id;
      Url = url;
      ChecksumAlgorithmId = checksumAlgorithmId;
      Checksum = checksum;
    }

    public Document(string url, Guid checksumAlgorithmId, [CanBeNull] byte[] checksum)
      : this(DocumentId.Empty, url, checksumAlgorithmId, checksum)
    {
    }
  }
}
