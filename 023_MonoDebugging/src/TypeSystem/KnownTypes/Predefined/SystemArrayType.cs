namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Array" name in the debuggee's domain.
/// </summary>
public class SystemArrayType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Array", domainTypes)
  where TValue : class;
