/*
 * Wraps a value reference so that it reports the given name as its DefaultName, with all other
 * members coming from BoundValueReference.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.SyntheticVariable
{
    public class NameBoundValueReference<TValue> : BoundValueReference<TValue> where TValue : class 
    {
        public NameBoundValueReference([NotNull] IValueReference<TValue> originValue, [NotNull] string name) : base(originValue) {
            DefaultName = name;
        }

        public override string DefaultName { get; }
    }
}
