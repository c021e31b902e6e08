using System;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored source document: the id of its url and its checksum with the checksum's algorithm.
  /// </summary>
  public readonly record struct DalDocument(StringId Url, Guid ChecksumAlgorithmId, byte[] Checksum);
}
