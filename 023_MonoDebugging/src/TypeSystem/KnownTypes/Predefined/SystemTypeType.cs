namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Type" name in the debuggee's domain.
/// </summary>
public class SystemTypeType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Type", domainTypes)
  where TValue : class;
