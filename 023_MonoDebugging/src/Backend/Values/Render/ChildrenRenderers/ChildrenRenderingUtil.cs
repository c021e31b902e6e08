/*
 * Builds the child list shown when a debugger value is expanded, and the member lists used for
 * table views of collections. Each object-expansion entry point collects instance members, orders
 * them by name and applies visibility grouping and then the debugger-browsable filter. It then
 * appends an optional static-members group and an optional raw-view group. Member collection walks
 * from the value's type up its base chain and keys members by name. A name seen again in a base
 * type is wrapped as a hidden base member, or dropped when the derived getter overrides it. The
 * nested data-table helpers apply the same overriding and browsable rules to metadata members
 * alone, and also report which members hide others.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Backend.Values.Render.TablePresenters;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers;

/// <summary>
/// Holds no state: every method takes its options, cancellation token and value services as
/// arguments, so each result depends only on those and the role or references passed in.
/// </summary>
public static class ChildrenRenderingUtil
{
    /// <summary>
    /// Do not group members by their declaring type,
    /// just put all fields and properties in a flat list. In that list, one should not encounter two members
    /// with identical signatures. In presence of such members in the hierarchy, only the most derived one is returned.
    /// </summary>
    public static IEnumerable<IValueEntity> EnumerateMembersFlat<TValue>(IObjectValueRole<TValue> valueRole, IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices) where TValue : class
    {
        // Members arrive already merged across the whole base chain, so this sort orders one flat
        // list by name rather than one list per declaring type.
        var members = CollectMembersByOverridingRules(valueRole, options).OrderBy(_ => _, ByNameReferenceComparer<TValue>.Instance);
        foreach (var entity in RenderReferencesWithVisibilityGroups(members, options, token, valueServices))
        {
            yield return entity;
        }

        // Static members come after the instance members, so they form a trailing group and are
        // not mixed into the sorted list.
        foreach (var entity in EnumerateStaticMembersIfNeeded(valueRole, options, token, valueServices))
        {
            yield return entity;
        }

        // The raw node comes last. It is added only when the options enable it and at least one
        // visible member of the type carries a browsable attribute.
        if (TryGetRawNode(valueRole, options, token, valueServices, out var rawNode))
        {
            yield return rawNode;
        }
    }

    /// <summary>
    /// Enumerate fields and properties declared in the value's own type. Next base object node will
    /// enumerate its own fields/properties and its own base node and its children will enumerate its own data and so on.
    /// </summary>
    public static IEnumerable<IValueEntity> EnumerateMembersWithBaseNode<TValue>(IObjectValueRole<TValue> valueRole, IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices) where TValue : class
    {
        // Base levels with no visible getter property and no shown field are skipped, so the tree
        // never gets a base node that would expand to nothing.
        var nextBaseRoleWithMembersToEnumerate = valueRole.FindNextBaseRoleWithVisibleMembers(options);
        if (nextBaseRoleWithMembersToEnumerate != null)
        {
            // The base node is emitted ahead of this type's own members, named base and with Base
            // origin kind. Expanding it enumerates that base role's members in turn.
            yield return new ConcreteObjectRoleReference<TValue>(nextBaseRoleWithMembersToEnumerate, "base", false, kind: ValueOriginKind.Base, flags: ValueFlags.None).ToValue(valueServices);
        }

        // Unlike the flat mode, same-named members are not merged or wrapped here, because each
        // base level renders its own members through its own base node.
        var members = GetPropertiesAndFields(valueRole, options).OrderBy(_ => _, ByNameReferenceComparer<TValue>.Instance);
        foreach (var entity in RenderReferencesWithVisibilityGroups(members, options, token, valueServices))
        {
            yield return entity;
        }

        foreach (var entity in EnumerateStaticMembersIfNeeded(valueRole, options, token, valueServices))
        {
            yield return entity;
        }

        if (TryGetRawNode(valueRole, options, token, valueServices, out var rawNode))
        {
            yield return rawNode;
        }
    }

    /// <summary>
    /// With private grouping on, public members are yielded inline and all others go into one
    /// Non-public members group. With it off, every reference goes straight to the browsable
    /// filter. Both paths keep the incoming order.
    /// </summary>
    public static IEnumerable<IValueEntity> RenderReferencesWithVisibilityGroups<TValue>(IEnumerable<IValueReference<TValue>> references, IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices) where TValue : class
    {
        if (options.GroupPrivateMembers)
        {
            var (publicMembers, nonPublicMembers) = SplitByVisibility(references);
            foreach (var valueEntity in RenderReferencesAccordingToBrowsableState(publicMembers, options, token, valueServices))
            {
                yield return valueEntity;
            }

            // The group is yielded even when there are no non-public members. Its children come
            // from an iterator, so the browsable filter runs only when that sequence is
            // enumerated.
            yield return new SimpleEntityGroup("Non-public members", RenderReferencesAccordingToBrowsableState(nonPublicMembers, options, token, valueServices));
        }
        else
        {
            foreach (var valueEntity in RenderReferencesAccordingToBrowsableState(references, options, token, valueServices))
            {
                yield return valueEntity;
            }
        }
    }
    
    /// <summary>
    /// Splits the references in one pass, keeping input order within each list. A reference for
    /// which GetVisibilityOwner returns null counts as public, because of the null-coalescing true
    /// below.
    /// </summary>
    private static (IReadOnlyList<IValueReference<TValue>> publicMembers, IReadOnlyList<IValueReference<TValue>> nonPublicMembers) SplitByVisibility<TValue>(IEnumerable<IValueReference<TValue>> references)
    {
        var nonPublic = new List<IValueReference<TValue>>();
        var publicMembers = new List<IValueReference<TValue>>();
        foreach (var reference in references)
        {
            var visibilityOwner = GetVisibilityOwner(reference);
            if (visibilityOwner?.IsPublic ?? true)
            {
                publicMembers.Add(reference);
            }
            else
            {
                nonPublic.Add(reference);
            }
        }

        return (publicMembers, nonPublic);
    }

    [CanBeNull]
    public static IMetadataVisibilityFlagsOwner GetVisibilityOwner<TValue>(IValueReference<TValue> valueReference)
    {
        // Only references that expose a metadata entity carry visibility; any other reference
        // gives null.
        if (valueReference is not IMetadataEntityValueReference entityReference)
            return null;
        return GetVisibilityOwner(entityReference.Entity);
    }

    [CanBeNull]
    public static IMetadataVisibilityFlagsOwner GetVisibilityOwner(IMetadataEntityLite valueReference)
    {
        // An entity that owns visibility flags is returned as is. For a property, its getter's
        // visibility is used instead, so a property without a getter gives null. Any other entity
        // kind also gives null.
        if (valueReference is IMetadataVisibilityFlagsOwner visibilityOwner)
        {
            return visibilityOwner;
        }

        if (valueReference is IMetadataPropertyLite property)
        {
            return property.Getter;
        }

        return null;
    }

    /// <summary>
    /// Filters references by debugger-browsable state and visibility. With IgnoreBrowsableAttribute
    /// set, every reference is shown as is. Otherwise the checks run in this order. A member
    /// passing the override check is shown unconditionally, and Never hides a member. A member
    /// disallowed by visibility is hidden only if it has no browsable attribute. RootHidden, or a
    /// matching collection-proxy property, replaces the member with its children.
    /// </summary>
    public static IEnumerable<IValueEntity> RenderReferencesAccordingToBrowsableState<TValue>(IEnumerable<IValueReference<TValue>> references,
        IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices) where TValue : class
    {
        if (options.IgnoreBrowsableAttribute)
        {
            foreach (var member in references)
            {
                yield return member.ToValue(valueServices);
            }
        }
        else
        {
            foreach (var member in references)
            {
                // Read before the override check but used only by the checks after it.
                var debuggerBrowsableState = GetBrowsableState(member);
                
                // This runs before the Never test, so an override lets even members marked Never
                // through.
                if (ShouldIgnoreDebuggerBrowsableAttribute(member, options))
                {
                    yield return member.ToValue(valueServices);
                    continue;
                }

                if (debuggerBrowsableState == DebuggerBrowsableState.Never)
                {
                    continue;
                }

                var visibilityOwner = GetVisibilityOwner(member);
                var shouldBeShown = visibilityOwner == null || MetadataEntityUtil.AllowedByVisibility(visibilityOwner, options);
                // Example: a private field without a browsable attribute is dropped when
                // visibility rules disallow it, but the same field marked Collapsed is kept,
                // because an explicit attribute outweighs visibility here.
                if (!shouldBeShown && !debuggerBrowsableState.HasValue)
                {
                    continue;
                }

                // RootHidden flattens the member: its node is not shown, and its children,
                // computed with the same options and token, are yielded in its place.
                if (debuggerBrowsableState == DebuggerBrowsableState.RootHidden || TreatMemberAsRootHiddenAnnotated(valueServices, member))
                {
                    foreach (var entity in member.ToValue(valueServices).GetChildren(options, token))
                    {
                        yield return entity;
                    }
                }
                else
                {
                    yield return member.ToValue(valueServices);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the session is Mono, the reference is a property, and the declaring
    /// type's full name starts with one of the listed debug-view or proxy names. Such properties
    /// are then flattened like RootHidden members. Prefix matching also covers the generic arity
    /// suffix and anything after it.
    /// </summary>
    private static bool TreatMemberAsRootHiddenAnnotated<TValue>(IValueServicesFacade<TValue> valueServicesFacade, IValueReference<TValue> reference) where TValue : class
    {
        try
        {
            // The cast assumes the facade's known types are KnownTypes of TValue. Any exception in
            // this block, including a failed cast, is logged and the result is false.
            if (((KnownTypes<TValue>)valueServicesFacade.KnownTypes).DebuggerSession.IsMono
                && reference is IPropertyValueReference<TValue> propertyValueReference)
            {
                string fullTypeName = propertyValueReference.Property.DeclaringType.FullName;
                // A cheap common-prefix test first, so the long list is tested only for types
                // whose names share that prefix.
                if (!(fullTypeName.StartsWith("Unity.Collections")))
                {
                    return false;
                }
                return
                    fullTypeName.StartsWith("Unity.Collections.NativeListDebugView`1") ||
                    fullTypeName.StartsWith("Unity.Collections.FixedList32BytesDebugView`1") ||
                    fullTypeName.StartsWith("Unity.Collections.FixedList128Bytes`1") ||
                    fullTypeName.StartsWith("Unity.Collections.FixedList512Bytes`1") ||
                    fullTypeName.StartsWith("Unity.Collections.FixedList4096Bytes`1") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeArrayDebugView`1") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeHashMapDebuggerTypeProxy`2") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeHashSetDebuggerTypeProxy`1") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeParallelHashMapDebuggerTypeProxy`2") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeParallelHashSetDebuggerTypeProxy`1") ||
                    fullTypeName.StartsWith("Unity.Collections.NativeParallelMultiHashMapDebuggerTypeProxy`2") ||
                    fullTypeName.StartsWith("Unity.Collections.LowLevel.Unsafe.UnsafeHashMapDebuggerTypeProxy`2") ||
                    fullTypeName.StartsWith("Unity.Collections.LowLevel.Unsafe.UnsafeListTDebugView`1") ||
                    fullTypeName.StartsWith("Unity.Collections.LowLevel.Unsafe.UnsafeParallelHashMapDebuggerTypeProxy`2") ||
                    fullTypeName.StartsWith("Unity.Collections.LowLevel.Unsafe.UnsafeParallelHashSetDebuggerTypeProxy`1") ||
                    fullTypeName.StartsWith("Unity.Collections.LowLevel.Unsafe.UnsafeParallelMultiHashMapDebuggerTypeProxy`2");
            }
        }
        catch (Exception e)
        {
            // Logs through the root logger when one exists; control then falls through to return
            // false.
            ILogger logger = JetBrains.Util.Logging.Logger.Root;
            logger?.Error(e);
        }

        return false;
    }

    /// <summary>
    /// True means the member bypasses every browsable and visibility check. Members for which the
    /// dotnet visibility-attribute utility returns true qualify first. Otherwise only field and
    /// property references can qualify, and only when compiler-generated members are shown.
    /// </summary>
    private static bool ShouldIgnoreDebuggerBrowsableAttribute<TValue>(IValueReference<TValue> member, IPresentationOptions options)
    {
        if (IgnoreDotnetCompilerVisibilityAttributesUtils.IgnoreDotnetVisibilityAttributes(member))
        {
            return true;
        }
        if (!options.ShowCompilerGeneratedMembers)
        {
            return false;
        }
        
        if (member is not IFieldValueReference<TValue> and not IPropertyValueReference<TValue>)
        {
            return false;
        }
            

        return ShowMemberIfShowingGeneratedMembersEnabled(((IMetadataEntityValueReference) member).Entity, options);
    }

    /// <summary>
    /// Always false when ShowCompilerGeneratedMembers is off. Otherwise a field or property
    /// qualifies when it or its declaring type carries CompilerGeneratedAttribute, so every member
    /// of a generated type qualifies. Members without a declaring type, and other entity kinds,
    /// give false.
    /// </summary>
    private static bool ShowMemberIfShowingGeneratedMembersEnabled(IMetadataEntityLite member, IPresentationOptions options)
    {
        var showGeneratedMembers = options.ShowCompilerGeneratedMembers;
        if (showGeneratedMembers)
        {
            showGeneratedMembers = member switch
            {
                IMetadataFieldLite { DeclaringType: not null } field => field.DeclaringType.HasCustomAttribute(typeof(CompilerGeneratedAttribute).FullName!)
                                            || field.HasCustomAttribute(typeof(CompilerGeneratedAttribute).FullName!),
                IMetadataPropertyLite { DeclaringType: not null } property => property.DeclaringType.HasCustomAttribute(typeof(CompilerGeneratedAttribute).FullName!)
                                                  || property.HasCustomAttribute(typeof(CompilerGeneratedAttribute).FullName!),
                _ => false,
            };
        }
        return showGeneratedMembers;
    }

    /// <summary>
    /// Gives null for references without a metadata entity; callers treat null the same as having
    /// no browsable attribute.
    /// </summary>
    public static DebuggerBrowsableState? GetBrowsableState<TValue>(IValueReference<TValue> reference)
    {
        if (reference is IMetadataEntityValueReference metadataEntityValueReference)
            return metadataEntityValueReference.Entity.GetDebuggerBrowsableState();
        return null;
    }

    /// <summary>
    /// Collects static properties, then static fields, of the type, and of each base type when
    /// withBases is true, keyed by default name. The first member under a name is the most derived
    /// one. Later same-named members from base types are wrapped as hidden base members that carry
    /// their declaring type, and all of them are kept. The final list is sorted by name.
    /// </summary>
    public static IReadOnlyList<IValueReference<TValue>> CollectStaticMembers<TValue>(IReifiedType reifiedType, bool withBases, IStackFrame frame, CancellationToken token)
    {
        var mergedValues = new CompactOneToListMap<string, IValueReference<TValue>>();

        var currentReifiedType = reifiedType;
        while (currentReifiedType != null)
        {
            // Cancellation is checked per type and per member, so long base chains or types with
            // many statics stop promptly.
            token.ThrowIfCancellationRequested();

            // The always-true predicates take every static property and field. The Cast requires
            // the returned references to be value references for TValue.
            IEnumerable<IValueReference<TValue>> staticProperties = currentReifiedType.GetStaticProperties(frame, _ => true).Cast<IValueReference<TValue>>();
            IEnumerable<IValueReference<TValue>> staticFields = currentReifiedType.GetStaticFields(frame, _ => true).Cast<IValueReference<TValue>>();
            
            foreach (var valueReference in staticProperties.Concat(staticFields))
            {
                token.ThrowIfCancellationRequested();

                var key = valueReference.DefaultName;
                if (mergedValues.ContainsKey(key))
                {
                    var hiddenMemberValueReference = new HiddenBaseMemberReferenceDecorator<TValue>(valueReference, currentReifiedType.MetadataType);
                    mergedValues.AddValue(key, hiddenMemberValueReference);
                }
                else
                {
                    mergedValues.AddValue(key, valueReference);
                }
            }
            
            // When withBases is false, only the given type itself is read.
            if (!withBases)
                break;
        
            currentReifiedType = currentReifiedType.Base;
        }

        // Example: a static Count on Derived and on Base gives two entries, the plain Derived one
        // and a hidden-base wrapper for Base; both then go through the name ordering.
        return mergedValues.EnumerateAllValues().OrderBy(_ => _, ByNameReferenceComparer<TValue>.Instance).ToList();
    }

    /// <summary>
    /// Yields at most one group. The group appears only when StaticMembers is on, the value
    /// reference has a frame and at least one static member is found.
    /// </summary>
    public static IEnumerable<IValueEntity> EnumerateStaticMembersIfNeeded<TValue>(IValueRole<TValue> valueRole, IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices) where TValue : class
    {
        if (options.StaticMembers)
        {
            var reifiedType = valueRole.ReifiedType;
            // Static members are collected with the originating frame, so a reference without a
            // frame yields nothing.
            if (!valueRole.ValueReference.HasFrame())
            {
                yield break;
            }

            var frame = valueRole.ValueReference.OriginatingFrame;

            // FlattenHierarchy decides whether static members of base types are included.
            var staticMembers = CollectStaticMembers<TValue>(reifiedType, options.FlattenHierarchy, frame, token);
            if (staticMembers.Any())
            {
                // Static members pass through the same visibility grouping and browsable filtering
                // as instance members.
                yield return new SimpleEntityGroup("Static members", RenderReferencesWithVisibilityGroups(staticMembers, options, token, valueServices), false);
            }
        }
    }

    /// <summary>
    /// A property is listed only when it has a getter taking no parameters, which excludes
    /// setter-only properties and indexers.
    /// </summary>
    public static bool IsVisibleGetterProperty(this IMetadataPropertyLite property)
    {
        return property.Getter != null && property.Getter.Parameters.Length == 0;
    }

    /// <summary>
    /// Fields marked CompilerGeneratedAttribute, such as auto-property backing fields, are hidden
    /// unless the dotnet visibility-attribute utility returns true for that field.
    /// </summary>
    public static bool IsVisibleField(this IMetadataFieldLite field)
    {
        return !field.HasCustomAttribute(typeof(CompilerGeneratedAttribute).FullName!)
               || IgnoreDotnetCompilerVisibilityAttributesUtils.IgnoreDotnetVisibilityAttributes(field);
    }

    /// <summary>
    /// Base-chain walks stop at any type for which IsObject or IsValueTypeClass is true, so members
    /// of those types are never listed.
    /// </summary>
    public static bool IsVisibleType(this IMetadataTypeLite type)
    {
        return !type.IsObject() && !type.IsValueTypeClass();
    }

    [CanBeNull]
    private static IObjectValueRole<TValue> FindNextBaseRoleWithVisibleMembers<TValue>(this IObjectValueRole<TValue> role, IPresentationOptions options) where TValue : class
    {
        // Recursion ends at a missing base or an invisible type and returns null, so no base node
        // is made.
        var baseRole = role.Base;
        if (baseRole == null || !IsVisibleType(baseRole.Type))
            return null;

        var metadataTypeLite = baseRole.Type;
        // A base qualifies if it has any visible getter property, or any field shown under the
        // current compiler-generated setting. Example: a base holding only a compiler-generated
        // field is skipped unless ShowCompilerGeneratedMembers is on, and the search moves on to
        // that base's own base.
        if (metadataTypeLite.GetProperties().Any(IsVisibleGetterProperty) || metadataTypeLite.GetFields().Where(x => options.ShowCompilerGeneratedMembers || IsVisibleField(x)).Any())
            return baseRole;

        return FindNextBaseRoleWithVisibleMembers(baseRole, options);
    }

    /// <summary>
    /// Properties first, then fields, for this role only. Callers sort the result, so the order
    /// here does not reach the display.
    /// </summary>
    private static IReadOnlyList<IValueReference<TValue>> GetPropertiesAndFields<TValue>(IObjectValueRole<TValue> role, IPresentationOptions presentationOptions) where TValue : class
    {
        var mergedValues = new List<IValueReference<TValue>>();

        mergedValues.AddRange(role.GetInstancePropertyReferences(IsVisibleGetterProperty));
        mergedValues.AddRange(GetInstanceFieldReferences(presentationOptions, role));

        return mergedValues;
    }

    /// <summary>
    /// Walks from the value's own type up the visible base chain, grouping instance properties and
    /// fields by default name with ordinal comparison. The first entry under a name comes from the
    /// most derived type, and later ones are wrapped as hidden base members. A base property whose
    /// getter CanOverrideByFlags reports as overridden by the derived getter is marked hidden in
    /// axis and left out, so an override appears once. Fields never get that mark.
    /// </summary>
    public static IReadOnlyList<IValueReference<TValue>> CollectMembersByOverridingRules<TValue>(IObjectValueRole<TValue> valueRole, IPresentationOptions presentationOptions, CancellationToken token = default) where TValue : class
    {
        var toHide = new CompactOneToListMap<string, (IValueReference<TValue> valueReference, bool hiddenInAxis)>(StringComparer.Ordinal);

        IObjectValueRole<TValue> baseStep = valueRole;
        while (baseStep != null && baseStep.Type.IsVisibleType())
        {
            token.ThrowIfCancellationRequested();

            foreach (var baseMemberProperty in baseStep.GetInstancePropertyReferences(IsVisibleGetterProperty))
            {
                if (toHide.ContainsKey(baseMemberProperty.DefaultName))
                {
                    token.ThrowIfCancellationRequested();

                    // Compares against the last entry stored under this name, which is the nearest
                    // more derived member already seen.
                    var lastItem = toHide[baseMemberProperty.DefaultName].Last().valueReference;
                    if (lastItem is InstancePropertyValueReference<TValue> lastInstancePropertyValueReference)
                    {
                        var lastItemOfTypeLast = lastInstancePropertyValueReference.Property.Getter;
                        var item = baseMemberProperty.Property.Getter;
                        if (lastItemOfTypeLast != null && item != null)
                        {
                            // True means the derived getter overrides this base getter, so the
                            // base entry stays in the map but is excluded from the result.
                            var hiddenInAxis = lastItemOfTypeLast.CanOverrideByFlags(item);
                        
                            toHide.AddValue(baseMemberProperty.DefaultName, (new HiddenBaseMemberReferenceDecorator<TValue>(baseMemberProperty, baseStep.Type), hiddenInAxis));
                        }
                    }
                    else
                    {
                        // When the last entry is not a plain InstancePropertyValueReference, such
                        // as a field or an already wrapped member, the base property is kept as
                        // hidden without any override test.
                        toHide.AddValue(baseMemberProperty.DefaultName, (new HiddenBaseMemberReferenceDecorator<TValue>(baseMemberProperty, baseStep.Type), false));
                    }
                }
                else
                {
                    toHide.AddValue(baseMemberProperty.DefaultName, (baseMemberProperty, false));
                }
            }

            foreach (var field in GetInstanceFieldReferences(presentationOptions, baseStep))
            {
                token.ThrowIfCancellationRequested();

                // Fields share one name key space with properties, so a base field named like a
                // derived property is also shown as a hidden member.
                if (toHide.ContainsKey(field.DefaultName))
                {
                    toHide.AddValue(field.DefaultName, (new HiddenBaseMemberReferenceDecorator<TValue>(field, baseStep.Type), false));
                }
                else
                {
                    toHide.AddValue(field.DefaultName, (field, false));
                }
            }

            baseStep = baseStep.Base;
        }

        var result = new List<IValueReference<TValue>>();
        foreach (var kvp in toHide)
        {
            token.ThrowIfCancellationRequested();

            var references = kvp.Value;
            // Entries were added most derived first, so walking backwards yields base members
            // before the derived one under each name. Example: Derived.Name overriding Base.Name
            // leaves only Derived.Name, while Derived.Id hiding a field Base.Id yields the wrapped
            // Base.Id, then Derived.Id.
            for (var i = references.Count - 1; i >= 0; i--)
            {
                var (valueReference, hiddenInAxis) = references[i];
                if (!hiddenInAxis)
                {
                    result.Add(valueReference);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// With compiler-generated members shown, every instance field is returned; otherwise
    /// IsVisibleField filters them.
    /// </summary>
    private static IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences<TValue>(IPresentationOptions presentationOptions, IObjectValueRole<TValue> role) where TValue : class
    {
        return presentationOptions.ShowCompilerGeneratedMembers
            ? role.GetInstanceFieldReferences()
            : role.GetInstanceFieldReferences(IsVisibleField);
    }

    /// <summary>
    /// Offers a Raw View group only when three conditions hold: RawNodeForDebuggerBrowsableValues
    /// is on, the type is not a generated type shown in generated-member mode, and at least one
    /// visible field or getter property of the type carries DebuggerBrowsableAttribute. The out
    /// group stays null whenever false is returned.
    /// </summary>
    private static bool TryGetRawNode<TValue>(IObjectValueRole<TValue> valueRole, IPresentationOptions options, CancellationToken token, IValueServicesFacade<TValue> valueServices, out IValueGroup valueGroup)
        where TValue : class
    {
        valueGroup = null;
        if (!options.RawNodeForDebuggerBrowsableValues)
        {
            return false;
        }

        if (options.ShowCompilerGeneratedMembers && valueRole.Type.IsGeneratedType())
        {
            return false;
        }

        // The outer negation of All makes this true when any member has the attribute. Example: a
        // type with one field marked Never gets a Raw View, so that field can still be reached.
        var shouldShowRawNode = !valueRole.Type.GetFields()
            .Where(IsVisibleField)
            .Concat<IMetadataTypeMemberLite>(valueRole.Type.GetProperties().Where(IsVisibleGetterProperty))
            .ToArray()
            .All(x => !x.HasCustomAttribute(typeof(DebuggerBrowsableAttribute).FullName));
        if (!shouldShowRawNode)
        {
            return false;
        }

        valueGroup = GetRawNodeContent(valueRole, valueServices, token, options);

        return true;
    }

    public static SimpleEntityGroup GetRawNodeContent<TValue>(IValueRole<TValue> valueRole, IValueServicesFacade<TValue> valueServices, CancellationToken token, IPresentationOptions options)
        where TValue : class
    {
        // Inside Raw View, browsable attributes are ignored whenever raw nodes were enabled. Raw
        // nodes are then switched off, so expanding the raw children does not produce another Raw
        // View and recurse.
        options = options.WithOverridden(x =>
        {
            x.IgnoreBrowsableAttribute = x.RawNodeForDebuggerBrowsableValues;
            x.RawNodeForDebuggerBrowsableValues = false;
        });
        // The children come from expanding the same value again with these options, so the same
        // renderers build the raw list without attribute filtering.
        return new SimpleEntityGroup("Raw View", valueRole.ValueReference.ToValue(valueServices).GetChildren(options, token));
    }

    /// <summary>
    /// Returns the cells of one table row for a collection element. Simple element types give a
    /// single cell with an empty name that holds the value itself. Other elements are expanded with
    /// static members off. A child is kept only if its member is declared on the element type or
    /// one of its bases or interfaces, or is a virtual property whose name matches a member there.
    /// This drops members that exist only on a derived runtime type.
    /// </summary>
    public static IReadOnlyList<IValueEntity> GetMembersForTablePresentation<TValue>(ILogger logger, IValue<TValue> value, IMetadataTypeLite collectionElementType, IValueServicesFacade<TValue> valueServices, CancellationToken token, IPresentationOptions options) where TValue : class
    {
        options = options.WithOverridden(x => x.StaticMembers = false);

        if (collectionElementType.IsPrimitive() 
            || collectionElementType.IsDecimal()
            || collectionElementType.IsNullable()
            || collectionElementType.IsString()
            || collectionElementType.IsDateTime()
            || collectionElementType.IsTimeSpan())
        {
            // just show the simple value as is
            return [value.ValueReference.ToNameBound(string.Empty).ToValue(valueServices)];
        }

        // Only a warning: the value is still expanded, and the row may come out empty.
        if ((value.ValueReference.DefaultFlags & ValueFlags.NoChildren) != 0)
        {
            logger.Warn($"Trying to show a value without members, type : {collectionElementType}");
        }
        
        var elementTypeMemberChildren = value.GetChildren(options, token).OfType<IValue<TValue>>().ToArray();

        // Declaring types are compared by full name rather than by object identity.
        var baseTypesAndSelf = collectionElementType.GetBaseTypesAndInterfacesRecursivelyAndSelf().ToArray();
        var elementTypeMembers = baseTypesAndSelf.SelectMany(x => x.GetFields().Concat<IMetadataTypeMemberLite>(x.GetProperties())).ToArray();
        return elementTypeMemberChildren.Where(x =>
        {
            var valueReference = x.ValueReference;
            // If the direct check fails and the child is a hidden base-member wrapper, its origin
            // reference is checked instead, without the virtual fallback.
            if (HasAnyMatchingMember(valueReference, true)) return true;

            return (valueReference is HiddenBaseMemberReferenceDecorator<TValue> hiddenValueReference)
                && HasAnyMatchingMember(hiddenValueReference.OriginReference, false);
            
            bool HasAnyMatchingMember(IValueReference<TValue> valueReference, bool checkVirtual)
            {
                if (valueReference is InstanceFieldValueReference<TValue> fieldValueReference)
                {
                    return baseTypesAndSelf.Any(x => x.FullName == fieldValueReference.Field.DeclaringType.FullName);
                }
                if (valueReference is IPropertyValueReference<TValue> instancePropertyValueReference)
                {
                    if (baseTypesAndSelf.Any(x => x.FullName == instancePropertyValueReference.Property.DeclaringType.FullName))
                    {
                        return true;
                    }

                    if (!checkVirtual)
                    {
                        return false;
                    }

                    // A virtual getter, or the setter when there is no getter, lets a property
                    // declared on a derived runtime type count if the element type has any member
                    // of the same name. Example: with element type Animal having a virtual Name
                    // and runtime type Dog overriding it, Dog.Name is kept, while a Dog-only Bark
                    // is dropped.
                    var kindingOfTheEntry = instancePropertyValueReference.Property.Getter ?? instancePropertyValueReference.Property.Setter;
                    var overrideVirtual = kindingOfTheEntry?.IsVirtual == true;

                    if (!overrideVirtual)
                    {
                        return false;
                    }

                    return elementTypeMembers.Any(element => element.Name == instancePropertyValueReference.Property.Name);
                }
                return false;
            }

        }).ToArray();
    }

    /// <summary>
    /// The column header for a one-dimensional collection combines the key name from the key
    /// renderer with the C# type name of the value's primary role.
    /// </summary>
    internal static ColumnNameType GetColumnDataForTablePresentationOneDimensionCollection<TValue>(IValueReference<TValue> valueReference, IValueServicesFacade<TValue> valueServices, IPresentationOptions options, CancellationToken token) where TValue : class
    {
        var keyPresentationPart = valueServices.ValueRenderers.PresentKey(valueReference, options, token);
        var typeName = GetColumnTypeName(valueReference.GetPrimaryRole(options));
        return new ColumnNameType(keyPresentationPart.KeyName, typeName);
    }

    public static string GetColumnTypeName(IValueRole role)
    {
        return GetColumnTypeName(role.ReifiedType.MetadataType);
    }

    /// <summary>
    /// Produces short C# names that use aliases and have no assembly or namespace qualification,
    /// for example int or List&lt;string&gt;.
    /// </summary>
    public static string GetColumnTypeName(IMetadataTypeLite typeLite)
    {
        return typeLite.FormatCSharp(new TypeFormattingOptions
        {
            UseTypeAliases = true,
            AssemblyQualification = false,
            FullyQualifiedNames = false,
        });
    }

    /// <summary>
    /// Metadata-only counterparts of the value-based helpers above, used to choose table columns
    /// from an element type without reading any values.
    /// </summary>
    public static class DataTableChildrenPresentationUtils
    {
        /// <summary>
        /// Static members are always turned off. If the element type has a debugger type proxy,
        /// columns come from the proxy type instead, the options are patched for proxy
        /// presentation, and useTypeProxy is set so callers know the columns belong to the proxy.
        /// </summary>
        public static IEnumerable<IMetadataTypeMemberLite> EnumerateMembersForDataTable(
            IStackFrame frame,
            ILogger logger,
            IMetadataTypeLite elementType,
            IPresentationOptions options,
            CancellationToken token,
            out bool useTypeProxy,
            out IReadOnlyList<(IMetadataTypeMemberLite memberLite, IMetadataTypeLite typeLite)> membersThatHideInfo)
        {
            useTypeProxy = false;
            options = options.WithOverridden(x => x.StaticMembers = false);
            var debuggerTypeProxyType = elementType.GetProxyType(frame, logger, true);
            if (debuggerTypeProxyType != null)
            {
                useTypeProxy = true;
                options = DebuggerTypeProxyChildrenRenderer<object>.PatchOptionsForDebuggerTypeProxyPresentation(options);
                // From here on, members are read from the proxy type in place of the element type.
                elementType = debuggerTypeProxyType;
            }

            return EnumerateMembersForDataTableInternal(elementType, options, token, out membersThatHideInfo);
        }

        /// <param name="type">Type of row element</param>
        /// <param name="options">Common presentation options</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>All members not hidden according to visibility rules</returns>
        private static IEnumerable<IMetadataTypeMemberLite> EnumerateMembersForDataTableInternal(
            IMetadataTypeLite type, IPresentationOptions options, CancellationToken token,
            out IReadOnlyList<(IMetadataTypeMemberLite memberLite, IMetadataTypeLite typeLite)> membersThatHideInfo)
        {
            // Members are merged by overriding rules, sorted ordinally by name and then filtered.
            // ToArray makes the filter run now rather than when the caller enumerates.
            var membersListOfPair = CollectMembersByOverridingRules2(type, options, out var membersThatHideInfo2);
            membersThatHideInfo = membersThatHideInfo2;
            var members = membersListOfPair.OrderBy(_ => _, Comparer<IMetadataTypeMemberLite>.Create((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal)));
            return RenderReferencesAccordingToBrowsableState(members, options, token).ToArray();
        }

        /// <summary>
        /// Performs the same walk as CollectMembersByOverridingRules, but over metadata members.
        /// Properties without an instance getter, and static or literal fields, are skipped.
        /// Instead of being wrapped, each member that shares its name with a more derived member is
        /// reported in membersThatHideInfo together with the base type it came from. The first
        /// member under a name has a null owner and is never reported.
        /// </summary>
        public static IReadOnlyList<IMetadataTypeMemberLite> CollectMembersByOverridingRules2(IMetadataTypeLite valueRole, IPresentationOptions presentationOptions, 
            out List<(IMetadataTypeMemberLite memberLite, IMetadataTypeLite typeLite)> membersThatHideInfo,
            CancellationToken token = default)
        {
            var toHide = new CompactOneToListMap<string, (IMetadataTypeMemberLite valueReference, IMetadataTypeLite ownerType, bool hiddenInAxis)>(StringComparer.Ordinal);

            var result = new List<IMetadataTypeMemberLite>();
            membersThatHideInfo = new List<(IMetadataTypeMemberLite memberLite, IMetadataTypeLite typeLite)>();

            IMetadataTypeLite baseStep = valueRole;
            while (baseStep != null && IsVisibleType(baseStep))
            {
                token.ThrowIfCancellationRequested();

                foreach (var baseMemberProperty in baseStep.GetProperties().Where(x => x.Getter?.IsStatic == false && x.IsVisibleGetterProperty()))
                {
                    if (toHide.ContainsKey(baseMemberProperty.Name))
                    {
                        token.ThrowIfCancellationRequested();

                        var lastItem = toHide[baseMemberProperty.Name].Last().valueReference;
                        if (lastItem is IMetadataPropertyLite lastInstancePropertyValueReference)
                        {
                            var isPropertyInstance = lastInstancePropertyValueReference.Getter ?? lastInstancePropertyValueReference.Setter;
                            // The override test runs only when the more derived property's getter,
                            // or setter if it has no getter, is an instance method, and it needs
                            // both getters present.
                            if (isPropertyInstance?.IsStatic == false)
                            {
                                var lastItemOfTypeLast = lastInstancePropertyValueReference.Getter;
                                var item = baseMemberProperty.Getter;
                                if (lastItemOfTypeLast != null && item != null)
                                {
                                    var hiddenInAxis = lastItemOfTypeLast.CanOverrideByFlags(item);
                        
                                    toHide.AddValue(baseMemberProperty.Name, (baseMemberProperty, baseStep, hiddenInAxis));
                                }
                            }
                            else
                            {
                                toHide.AddValue(baseMemberProperty.Name, (baseMemberProperty, baseStep, false));
                            }
                        }
                        else
                        {
                            toHide.AddValue(baseMemberProperty.Name, (baseMemberProperty, baseStep, false));
                        }
                    }
                    else
                    {
                        // A null owner marks the most derived member under this name.
                        toHide.AddValue(baseMemberProperty.Name, (baseMemberProperty, null, false));
                    }
                }

                foreach (var field in GetInstanceFieldReferences(presentationOptions, baseStep))
                {
                    token.ThrowIfCancellationRequested();

                    if (toHide.ContainsKey(field.Name))
                    {
                        toHide.AddValue(field.Name, (field, baseStep, false));
                    }
                    else
                    {
                        toHide.AddValue(field.Name, (field, null, false));
                    }
                }

                // if we peek into some struct we would want to get structs fields, not object fields
                baseStep = baseStep.BaseType;
            }

            foreach (var kvp in toHide)
            {
                token.ThrowIfCancellationRequested();

                var references = kvp.Value;
                for (var i = references.Count - 1; i >= 0; i--)
                {
                    // Walked backwards as in the value-based version, so base members come first.
                    // Members hidden by an override are left out of the result but are still
                    // reported in membersThatHideInfo, because they always have an owner.
                    var (valueReference, ownerType, hiddenInAxis) = references[i];
                    if (!hiddenInAxis)
                    {
                        result.Add(valueReference);
                    }

                    if (ownerType != null)
                    {
                        membersThatHideInfo.Add((valueReference, ownerType));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A metadata-only form of the browsable filter, with the same order of checks. The first
        /// check is only the compiler-generated rule, and RootHidden members are returned as they
        /// are, since there are no values to flatten here.
        /// </summary>
        public static IEnumerable<IMetadataTypeMemberLite> RenderReferencesAccordingToBrowsableState(IEnumerable<IMetadataTypeMemberLite> references,
            IPresentationOptions options, CancellationToken token)
        {
            if (options.IgnoreBrowsableAttribute)
            {
                foreach (var member in references)
                {
                    yield return member;
                }
            }
            else
            {
                foreach (var member in references)
                {
                    var debuggerBrowsableState = member.GetDebuggerBrowsableState();
                    if (ShowMemberIfShowingGeneratedMembersEnabled(member, options))
                    {
                        yield return member;
                        continue;
                    }

                    if (debuggerBrowsableState == DebuggerBrowsableState.Never)
                    {
                        continue;
                    }

                    var visibilityOwner = GetVisibilityOwner(member);
                    var shouldBeShown = visibilityOwner == null || MetadataEntityUtil.AllowedByVisibility(visibilityOwner, options);
                    if (!shouldBeShown && !debuggerBrowsableState.HasValue)
                    {
                        continue;
                    }

                    yield return member;
                }
            }
        }
        
        /// <summary>
        /// Returns only instance, non-literal fields, so const fields are excluded along with
        /// static ones. Compiler-generated fields are filtered out unless they are being shown.
        /// </summary>
        private static IEnumerable<IMetadataFieldLite> GetInstanceFieldReferences(IPresentationOptions presentationOptions, IMetadataTypeLite typeLite)
        {
            var enumerable = typeLite.GetFields().Where(x => !x.IsStatic && !x.IsLiteral);
            return !presentationOptions.ShowCompilerGeneratedMembers
                ? enumerable.Where(IsVisibleField)
                : enumerable;
        }
    }

}
