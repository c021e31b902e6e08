/*
 * Wraps a value reference so that DeclaredType reports the given lite metadata type;
 * SyntheticAdditionalValuesProvider uses it to give the stored immediate result the TypeLite of
 * that result.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public class TypeBoundValueReference<TValue> : BoundValueReference<TValue> where TValue : class
    {
        public TypeBoundValueReference([NotNull] IValueReference<TValue> originValue, [NotNull] IMetadataTypeLite metadataType) : base(originValue)
        {
            DeclaredType = metadataType;
        }

        public override IMetadataTypeLite DeclaredType { get; }
    }
}
