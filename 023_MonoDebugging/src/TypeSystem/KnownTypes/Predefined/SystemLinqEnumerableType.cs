namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Linq.Enumerable" name in the debuggee's domain.
/// </summary>
public class SystemLinqEnumerableType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Linq.Enumerable", domainTypes)
  where TValue : class;
