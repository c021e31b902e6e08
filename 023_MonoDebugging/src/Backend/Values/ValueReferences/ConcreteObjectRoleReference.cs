/*
 * Turns an existing object value role into a value reference with its own name, kind, flags and
 * write flag. The primary role is that role as given, not one made by a factory, and the role's
 * Type is the declared type. Values, the frame and the parent come from the role's own
 * ValueReference, and cache calls pass through to it when it is a cached reference.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class ConcreteObjectRoleReference<TValue> : ICachedValueReference<TValue>
    where TValue : class
  {
    [NotNull] private readonly IObjectValueRole<TValue> myConcreteRole;

    public ConcreteObjectRoleReference([NotNull] IObjectValueRole<TValue> concreteRole, 
      [NotNull] string name, bool isWritable, ValueOriginKind kind, ValueFlags flags)
    {
      myConcreteRole = concreteRole;
      DefaultFlags = flags;
      IsWriteable = isWritable;
      OriginKind = kind;
      DefaultName = name;
    }

    public IMetadataTypeLite DeclaredType
    {
      get { return myConcreteRole.Type; }
    }

    [NotNull] public string DefaultName { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myConcreteRole;
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myConcreteRole.ValueReference.GetValue(options);
    }

    /// <summary>
    /// Reports the constructor's flag only; SetValue writes through the role's reference without
    /// checking it.
    /// </summary>
    public bool IsWriteable { get; }

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      myConcreteRole.ValueReference.SetValue(value, options);
    }

    public ValueOriginKind OriginKind { get; }

    public ValueFlags DefaultFlags { get; }

    public IStackFrame OriginatingFrame => myConcreteRole.ValueReference.OriginatingFrame;

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      var nocache = myConcreteRole.ValueReference as ICachedValueReference<TValue>;
      return nocache != null ? nocache.GetValueNoCache(options) : GetValue(options);
    }

    public void ResetCache()
    {
      // With an uncached inner reference there is nothing to reset, so this does nothing.
      var nocache = myConcreteRole.ValueReference as ICachedValueReference<TValue>;
      if (nocache != null)
      {
        nocache.ResetCache();
      }
    }

    public IDebuggerHierarchyObject Parent
    {
      get { return myConcreteRole.ValueReference.Parent; }
    }
  }
}
