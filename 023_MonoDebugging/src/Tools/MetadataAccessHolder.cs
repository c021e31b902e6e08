/*
 * Pairs a metadata access object with its metadata holder, so both can be passed around together
 * as one non-null unit.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace Mono.Debugging.Tools
{
    public class MetadataAccessHolder
    {
        public MetadataAccessHolder([NotNull] IMetadataAccess access, [NotNull] MetadataHolder metadata)
        {
            Access   = access;
            Metadata = metadata;
        }

        [NotNull] public IMetadataAccess Access   { get; }
        [NotNull] public MetadataHolder  Metadata { get; }
    }
}
