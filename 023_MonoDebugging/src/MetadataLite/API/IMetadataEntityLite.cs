/*
 * Base for metadata entities that carry custom attributes, which can be listed or checked by
 * attribute name.
 */
using System.Collections.Generic;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataEntityLite
  {
    bool HasCustomAttribute(string attributeName);
    IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes { get; }
  }
}
