/*
 * The group method only wraps a lazy iterator, so no debuggee call is made, not even
 * GetEnumerator, until the group's children are first read. Reading them again starts a new
 * enumeration in the debuggee. MoveNext and Current are resolved on the runtime type of the
 * enumerator that GetEnumerator returned. Every call runs on the frame the value was read in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers;

/// <summary>
/// Lists what a value's sequence yields: GetEnumerator is called in the debuggee, then MoveNext and Current for
/// each item, only as far as the children are read.
/// </summary>
[DebuggerSessionComponent]
public class EnumerableChildrenRenderer<TValue> where TValue : class
{
  [Injected] public IValueServicesFacade<TValue> ValueServices { get; set; }

  /// <summary>A group named "Results View" whose children are the items, named [0], [1], ...</summary>
  public IValueEntity GetEnumerableContentValueGroup(IObjectValueRole<TValue> role, IMetadataTypeLite enumerableType,
    IPresentationOptions options, IUserDataHolder holder, CancellationToken token) =>
    new SimpleEntityGroup("Results View", Enumerate(role, enumerableType, options, token));

  /// <summary>
  /// As an iterator, this method makes its debuggee calls only as the consumer pulls items: one
  /// MoveNext per step and one Current per item.
  /// </summary>
  private IEnumerable<IValueEntity> Enumerate(IObjectValueRole<TValue> role, IMetadataTypeLite enumerableType, IPresentationOptions options, CancellationToken token)
  {
    var frame = role.ValueReference.OriginatingFrame;
    // GetEnumerator is looked up on the given enumerable type. FindMethod falls back to the
    // IEnumerable interface's method when that type has no public one.
    var enumerator = Call(role, FindMethod(enumerableType, "System.Collections.IEnumerable", "GetEnumerator"), options);
    // The enumerator's own runtime type is searched, so its public MoveNext and Current win over
    // the interface members.
    var enumeratorType = enumerator.ReifiedType.MetadataType;
    var moveNext = FindMethod(enumeratorType, "System.Collections.IEnumerator", "MoveNext");
    var current = FindMethod(enumeratorType, "System.Collections.IEnumerator", "get_Current");
    // There is no upper bound: the loop ends only when MoveNext returns false, on cancellation, or
    // when a debuggee call throws.
    for (var index = 0; ; index++)
    {
      token.ThrowIfCancellationRequested();
      // The MoveNext result is read through its primary role. That role must be primitive and hold
      // a bool, or the casts throw.
      var hasNext = (IPrimitiveValueRole)ValueServices.RoleFactory.GetPrimaryRole(
        new SimpleValueReference<TValue>(moveNext.ToInstanceCallable(enumerator).Call(frame, options), frame, ValueServices.RoleFactory), options);
      if (!(bool)hasNext.GetPrimitive())
        yield break;
      // Current is fetched only after MoveNext returned true.
      var item = new SimpleValueReference<TValue>(current.ToInstanceCallable(enumerator).Call(frame, options), frame, ValueServices.RoleFactory);
      // Names count from zero, so the third item is shown as [2].
      yield return item.ToNameBound($"[{index}]").ToValue(ValueServices);
    }
  }

  /// <summary>
  /// Calls a parameterless method on the target's value and returns the result's object view. The
  /// as-cast yields null when that view is not an object role.
  /// </summary>
  private IObjectValueRole<TValue> Call(IObjectValueRole<TValue> target, IMetadataMethodLite method, IPresentationOptions options)
  {
    var frame = target.ValueReference.OriginatingFrame;
    var result = method.ToInstanceCallable(target).Call(frame, options);
    return new SimpleValueReference<TValue>(result, frame, ValueServices.RoleFactory).AsObject(options) as IObjectValueRole<TValue>;
  }

  /// <summary>The type's own public method of that name, else the interface's.</summary>
  private static IMetadataMethodLite FindMethod(IMetadataTypeLite type, string interfaceName, string name) =>
    type.GetMethods().FirstOrDefault(m => m.Name == name && m.Parameters.Length == 0 && m.IsPublic && !m.IsStatic)
    ?? type.GetBaseTypesAndInterfacesRecursively().First(t => t.Is(interfaceName)).GetMethods().First(m => m.Name == name);
}
