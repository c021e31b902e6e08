using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.TypeSystem.KnownTypes
{
  /// <summary>
  /// A type the debugger calls into by name in one application domain: it is looked up in the session's
  /// type universe when first used, and its static methods are picked by selector.
  /// </summary>
  public abstract class KnownTypeBase<TValue> where TValue : class
  {
    private readonly string myTypeName;
    private IReifiedType<TValue> myReifiedType;

    protected KnownTypeBase(string typeName, IDomainKnownTypes<TValue> domainTypes)
    {
      myTypeName = typeName;
      DomainTypes = domainTypes;
    }

    protected IDomainKnownTypes<TValue> DomainTypes { get; }

    /// <summary>Throws when the domain has no such type.</summary>
    public IReifiedType<TValue> ReifiedType => myReifiedType ??=
      (IReifiedType<TValue>) DomainTypes.KnownTypes.DebuggerSession.TypeUniverse.GetReifiedTypeStrict(DomainTypes.AppDomainId, myTypeName);

    /// <summary>An unstarted call of the one static method the selector picks, with its arguments bound.</summary>
    [MustUseReturnValue]
    protected ICallable<TValue> Get(MethodSelector selector, params IMarshallableValue<TValue>[] arguments) =>
      ReifiedType.MetadataType.GetMethods().Single(selector.Filter).ToCallable(ReifiedType, arguments);
  }
}
