namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Reflection.Assembly" name in the debuggee's domain.
/// </summary>
public class SystemReflectionAssemblyType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Reflection.Assembly", domainTypes)
  where TValue : class;
