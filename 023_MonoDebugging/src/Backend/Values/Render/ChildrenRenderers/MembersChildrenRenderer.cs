/*
 * Gives the generic fallback children for arrays and objects. Arrays list their element references
 * turned into values. Objects get their members as one flat list from the shared rendering
 * utility. It uses a negative priority and is not exclusive.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  /// <summary>The children of arrays (their elements) and of objects (their members, in one flat list).</summary>
  [DebuggerSessionComponent]
  public class MembersChildrenRenderer<TValue> : IChildrenRenderer<TValue> where TValue : class
  {
    [Injected] public IValueServicesFacade<TValue> ValueServices { get; protected internal set; }

    /// <summary>
    /// A fixed -1, below the 0 that the presenters in these files default to.
    /// </summary>
    public int Priority => -1;

    /// <summary>
    /// Being non-exclusive, it does not claim the value for itself alone.
    /// </summary>
    public bool IsExclusive => false;

    public bool IsApplicable(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder) =>
      role is IArrayValueRole<TValue> or IObjectValueRole<TValue>;

    /// <summary>
    /// Only array and object roles are expected, as IsApplicable accepts. Any role that is not an
    /// array is cast to an object role, so another role type throws here.
    /// </summary>
    public IEnumerable<IValueEntity> GetChildren(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options,
      IUserDataHolder dataHolder, CancellationToken token) =>
      role is IArrayValueRole<TValue> array
        ? array.GetChildReferences().ToValues(ValueServices.RoleFactory, ValueServices.ValueRenderers, ValueServices.ValueMetadataProvider)
        : ChildrenRenderingUtil.EnumerateMembersFlat((IObjectValueRole<TValue>) role, options, token, ValueServices);
  }
}
