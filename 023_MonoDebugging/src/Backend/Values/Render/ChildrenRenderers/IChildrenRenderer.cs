/*
 * Child renderers are ordered by Priority and selected by IsApplicable over the role, instance
 * type, presentation options and a user data holder. GetChildren yields child entities from the
 * same inputs plus a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers;

/// <summary>
/// Provides children for the specific ValueEntity
/// </summary>
public interface IChildrenRenderer<TValue> : IOrdered, IApplicable<IValueRole, IMetadataTypeLite, IPresentationOptions, IUserDataHolder>
{
    bool IsExclusive { get; }
    IEnumerable<IValueEntity> GetChildren(IValueRole role, IMetadataTypeLite instanceType, IPresentationOptions options, IUserDataHolder dataHolder, CancellationToken token);
}
