/*
 * Gives a delegate's value a second, read-only reference with a name and frame chosen by the
 * caller, whose parent is the delegate reference. The value and declared type are the delegate's
 * own. The role factory makes the primary role for this reference, so the role sees this name and
 * parent rather than the delegate's.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class DelegateSubscriberValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    [NotNull]
    private readonly IValueReference<TValue> myDelegateValueReference;
    [NotNull]
    private readonly IValueRoleFactory<TValue> myRoleFactory;


    public DelegateSubscriberValueReference([NotNull] string defaultName,
      [NotNull] IValueReference<TValue> delegateValueReference,
      [NotNull] IValueRoleFactory<TValue> roleFactory, [NotNull] IStackFrame stackFrame)
    {
      myDelegateValueReference = delegateValueReference;
      myRoleFactory = roleFactory;
      // The caller supplies the frame; it is not taken from the delegate reference.
      OriginatingFrame = stackFrame;
      DefaultName = defaultName;
      Parent = delegateValueReference;
    }

    public IDebuggerHierarchyObject Parent { get; }

    public IMetadataTypeLite DeclaredType => myDelegateValueReference.DeclaredType;

    [NotNull]
    public string DefaultName { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myRoleFactory.GetPrimaryRole(this, options);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myDelegateValueReference.GetValue(options);
    }

    public bool IsWriteable
    {
      get => false;
    }

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      // Writes are rejected outright, consistent with IsWriteable returning false.
      throw new System.NotSupportedException();
    }

    public ValueOriginKind OriginKind
    {
      get => ValueOriginKind.Other;
    }

    public ValueFlags DefaultFlags
    {
      get => ValueFlags.None;
    }

    public IStackFrame OriginatingFrame { get; }
  }
}
