using JetBrains.Annotations;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Reflection.Assembly" name in the debuggee's domain.
/// </summary>
public class SystemReflectionAssemblyType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Reflection.Assembly", domainTypes)
  where TValue : class
{
  /// <summary>Assembly.Load of the assembly's name, as an unstarted call.</summary>
  [MustUseReturnValue]
  public ICallable<TValue> Load([NotNull] string assemblyName) =>
    Get(MethodSelectors.AssemblyLoad__Name, DomainTypes.KnownTypes.ValueFactory.String(assemblyName));
}
