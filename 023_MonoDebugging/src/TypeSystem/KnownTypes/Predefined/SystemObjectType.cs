namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Object" name in the debuggee's domain.
/// </summary>
public class SystemObjectType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Object", domainTypes)
  where TValue : class;
