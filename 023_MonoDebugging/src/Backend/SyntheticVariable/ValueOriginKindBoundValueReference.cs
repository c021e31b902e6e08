/*
 * Wraps a value reference so that OriginKind reports the given kind, such as SyntheticVariable for
 * the immediate result entry, with every other member coming from BoundValueReference.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public class ValueOriginKindBoundValueReference<TValue> : BoundValueReference<TValue> where TValue : class 
    {
        public ValueOriginKindBoundValueReference([NotNull] IValueReference<TValue> originValue, ValueOriginKind valueOriginKind ) : base(originValue)
        {
            OriginKind = valueOriginKind;
        }

        public override ValueOriginKind OriginKind { get; }
    }
}
