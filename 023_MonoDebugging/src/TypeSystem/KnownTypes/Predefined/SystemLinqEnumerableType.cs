using JetBrains.Annotations;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Linq.Enumerable" name in the debuggee's domain.
/// </summary>
public class SystemLinqEnumerableType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Linq.Enumerable", domainTypes)
  where TValue : class
{
  /// <summary>Enumerable.Cast over a sequence; the element type is bound with MakeGeneric.</summary>
  [MustUseReturnValue]
  public ICallable<TValue> Cast([NotNull] TValue source) => Get(MethodSelectors.ByName(nameof(Cast)), ValueMarshallers.Value(source));

  /// <summary>Enumerable.Where with a Func&lt;T, bool&gt; filter; the element type is bound with MakeGeneric.</summary>
  [MustUseReturnValue]
  public ICallable<TValue> Where([NotNull] TValue source, [NotNull] TValue predicate) =>
    Get(MethodSelectors.EnumerableWhere__Source_Predicate, ValueMarshallers.Value(source), ValueMarshallers.Value(predicate));
}
