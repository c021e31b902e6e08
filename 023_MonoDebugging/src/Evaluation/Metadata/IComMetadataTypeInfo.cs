/*
 * Extends type metadata with the COM interfaces a type exposes.
 */
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.Metadata
{
  public interface IComMetadataTypeInfo : IMetadataTypeInfo
  {
    IMetadataClassType[] ComInterfaces { get; }
  }
}
