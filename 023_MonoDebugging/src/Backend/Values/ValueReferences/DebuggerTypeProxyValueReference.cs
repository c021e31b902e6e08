/*
 * Presents a value through a debugger type proxy: reading it constructs an instance of the proxy
 * type in the debugged process, passing the proxied value to the given constructor. The reference
 * is read-only and is named after the proxy type's full name. It takes its frame and parent from
 * the proxied reference, so the proxy appears as a child of the value it shows.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class DebuggerTypeProxyValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    [NotNull] public IMetadataTypeLite ProxyType { get; }
    [NotNull] private readonly IMetadataMethodLite myCtor;
    [NotNull] private readonly IValueReference<TValue> myValueReferenceToProxy;
    [NotNull] private readonly IValueServicesFacade<TValue> myValueServices;
    [NotNull] private readonly IMetadataLiteInvocator<TValue> myInvocator;

    public DebuggerTypeProxyValueReference(
      [NotNull] IMetadataTypeLite proxyType,
      [NotNull] IMetadataMethodLite ctor,
      [NotNull] IValueReference<TValue> valueReferenceToProxy,
      [NotNull] IValueServicesFacade<TValue> valueServices,
      [NotNull] IMetadataLiteInvocator<TValue> invocator)
    {
      ProxyType = proxyType;
      myCtor = ctor;
      myValueReferenceToProxy = valueReferenceToProxy;
      myValueServices = valueServices;
      myInvocator = invocator;
    }

    public IDebuggerHierarchyObject Parent
    {
      get { return myValueReferenceToProxy; }
    }

    /// <summary>
    /// Implemented explicitly, so DeclaredType is reached only through the interface; the public
    /// ProxyType returns the same type.
    /// </summary>
    IMetadataTypeLite IValueReference.DeclaredType
    {
      get { return ProxyType; }
    }

    [NotNull] public string DefaultName => ProxyType.FullName;

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myValueServices.RoleFactory.GetPrimaryRole(this, options);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      // Nothing is cached here, so each call fetches the proxied value and runs the constructor
      // again in the debuggee. No type arguments are passed, and the proxied value is the only
      // argument.
      return myInvocator.CallMethod(OriginatingFrame, options, ProxyType, myCtor, new IMetadataTypeLite[0], null,
        new[] {myValueReferenceToProxy.GetValue(options)});
    }

    public bool IsWriteable => false;

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      throw ValueErrors.ReadOnlyReference("The value is read-only");
    }

    public ValueOriginKind OriginKind => ValueOriginKind.Other;

    public ValueFlags DefaultFlags => ValueFlags.None;

    public IStackFrame OriginatingFrame => myValueReferenceToProxy.OriginatingFrame;
  }
}
