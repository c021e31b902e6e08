/*
 * Holds a checksum algorithm identifier together with the checksum bytes computed for a document.
 */
using System;

namespace DPA.Core.Presentation.Impl
{
  public class DocumentChecksumPair
  {
    public Guid AlgorithmId { get; }
    public byte[] Value { get; }

    public DocumentChecksumPair(Guid algorithmId, byte[] value)
    {
      AlgorithmId = algorithmId;
      Value = value;
    }
  }
}
