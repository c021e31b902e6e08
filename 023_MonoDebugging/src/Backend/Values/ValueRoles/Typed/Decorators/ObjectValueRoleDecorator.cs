/*
 * Abstract base for typed decorators: it implements the object value role interfaces by forwarding
 * every member to the wrapped role. Subclasses only add accessors for specific runtime types.
 * Equality and hashing use the wrapped role's UniqueId together with the decorator's exact runtime
 * class.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public abstract class
  ObjectValueRoleDecorator<TValue> : IObjectValueRole<TValue>, IMutableToObjectValueRole<TValue>,
    IMutableToObjectValueRole, IValueRole, IValueRole<TValue>, IObjectValueRole, IUniqueIdOwner,
    IChildReferencesEnumerator<TValue>
  where TValue : class
{
  /// <summary>
  /// Set only in the constructor. Every forwarded member reads it.
  /// </summary>
  private IObjectValueRole<TValue> myValueRole;

  protected ObjectValueRoleDecorator([NotNull] IObjectValueRole<TValue> valueRole)
  {
    myValueRole = valueRole;
  }

  /// <summary>
  /// Exposes the undecorated inner role.
  /// </summary>
  public IObjectValueRole<TValue> ValueRole => myValueRole;

  public IObjectValueRole<TValue> ToObject()
  {
    return myValueRole.ToObject();
  }

  public IReifiedType ReifiedType => myValueRole.ReifiedType;

  /// <summary>
  /// Explicit non-generic implementation that forwards to the same wrapped ToObject as the generic
  /// one.
  /// </summary>
  IObjectValueRole IMutableToObjectValueRole.ToObject()
  {
    return myValueRole.ToObject();
  }

  public IValueReference<TValue> ValueReference => myValueRole.ValueReference;

  public IValueFetchOptions CreationOptions => myValueRole.CreationOptions;

  public long UniqueId => myValueRole.UniqueId;

  IObjectValueRole IObjectValueRole.Base => myValueRole.Base;

  public TValue GetFieldValue(IMetadataFieldLite metadataField)
  {
    return myValueRole.GetFieldValue(metadataField);
  }

  public void SetFieldValue(IMetadataFieldLite metadataField, TValue newValue)
  {
    myValueRole.SetFieldValue(metadataField, newValue);
  }

  public TValue CallInstanceMethod(IValueFetchOptions options, IMetadataMethodLite method, params TValue[] arguments)
  {
    return myValueRole.CallInstanceMethod(options, method, arguments);
  }

  public InstanceMethodInvocationResultReference<TValue> GetInstanceMethodInvocationReference(
    IMetadataMethodLite method, params IValueReference<TValue>[] arguments)
  {
    return myValueRole.GetInstanceMethodInvocationReference(method, arguments);
  }

  public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences()
  {
    return myValueRole.GetInstanceFieldReferences();
  }

  public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences(Func<IMetadataFieldLite, bool> filter)
  {
    return myValueRole.GetInstanceFieldReferences(filter);
  }

  public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences()
  {
    return myValueRole.GetInstancePropertyReferences();
  }

  public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences(
    Func<IMetadataPropertyLite, bool> filter)
  {
    return myValueRole.GetInstancePropertyReferences(filter);
  }

  public IEnumerable<IValueReference<TValue>> ReadAsArrayBlobOf<T>(IValueFetchOptions options, int countItemsToRead)
    where T : unmanaged
  {
    return myValueRole.ReadAsArrayBlobOf<T>(options, countItemsToRead);
  }

  public IObjectValueRole<TValue> Base => myValueRole.Base;


  public IMetadataTypeLite Type => myValueRole.Type;

  public IValueReference GetInstanceMethodInvocationReference(IMetadataMethodLite method,
    params IValueReference[] arguments)
  {
    // The cast selects the non-generic interface overload on the wrapped role, matching the
    // untyped argument array.
    return ((IObjectValueRole)myValueRole).GetInstanceMethodInvocationReference(method, arguments);
  }

  /// <summary>
  /// The explicit non-generic members return the wrapped role's typed sequences directly; this
  /// relies on IEnumerable covariance.
  /// </summary>
  IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences()
  {
    return myValueRole.GetInstanceFieldReferences();
  }

  IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences(Func<IMetadataFieldLite, bool> filter)
  {
    return myValueRole.GetInstanceFieldReferences(filter);
  }

  IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences()
  {
    return myValueRole.GetInstancePropertyReferences();
  }

  IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences(
    Func<IMetadataPropertyLite, bool> filter)
  {
    return myValueRole.GetInstancePropertyReferences(filter);
  }

  public IEnumerable<IValueReference<TValue>> GetChildReferences()
  {
    return myValueRole.GetChildReferences();
  }

  protected bool Equals(ObjectValueRoleDecorator<TValue> other)
  {
    return UniqueId == other.UniqueId;
  }

  public override bool Equals(object obj)
  {
    if (ReferenceEquals(null, obj)) return false;
    if (ReferenceEquals(this, obj)) return true;
    // An exact type check: two different decorator classes wrapping the same object are unequal
    // even though their UniqueId values match.
    if (obj.GetType() != this.GetType()) return false;
    return Equals((ObjectValueRoleDecorator<TValue>)obj);
  }

  public override int GetHashCode()
  {
    // Consistent with Equals, since equal decorators share a UniqueId.
    return UniqueId.GetHashCode();
  }

  /// <summary>
  /// Static object.Equals handles null on either side first: two nulls compare equal, and one null
  /// compares unequal.
  /// </summary>
  public static bool operator ==(ObjectValueRoleDecorator<TValue> left, ObjectValueRoleDecorator<TValue> right)
  {
    return Equals(left, right);
  }

  public static bool operator !=(ObjectValueRoleDecorator<TValue> left, ObjectValueRoleDecorator<TValue> right)
  {
    return !Equals(left, right);
  }
}
