using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values
{
  /// <summary>
  /// Finds values that compiler-generated closures, iterators and primary constructors captured,
  /// and wraps them so they show as arguments, locals or this.
  /// </summary>
  internal static class HoistedValuesExtractor
  {
    /// <summary>
    /// Yields nothing when the value is not an object or its type is not generated.
    /// </summary>
    public static IEnumerable<IValueReference<TValue>> GetHoistedArguments<TValue>(
      this IValueReference<TValue> virtualThis, IValueFetchOptions options)
      where TValue : class
    {
      var objReference = virtualThis.AsObjectSafe(options);
      if (objReference == null)
        yield break;

      // Hoisted arguments are local fields of compiler-generated closures for iterators.
      // In this case it's safe to assume that every local field is actually a hoisted argument.
      if (objReference.Type.IsGeneratedType())
        foreach (var field in objReference.GetInstanceFieldReferences(field =>
          DotNetCompilerNamingUtil.CanBeCapturedArgumentName(field.Name)))
          yield return new CapturedValueReferenceDecorator<TValue>(
            field,
            field.DefaultName,
            ValueOriginKind.Argument,
            ValueFlags.PinnableToTop | ValueFlags.CapturedValue);
    }

    public static IEnumerable<IValueReference<TValue>> GetHoistedVariables<TValue>(
      this IValueReference<TValue> virtualThis, IValueFetchOptions options,
      [CanBeNull] HashSet<IMetadataTypeLite> alreadyVisited = null)
      where TValue : class
    {
      // Each call starts a fresh set of extracted names, so deduplication covers only this walk
      // and the closures it reaches.
      return GetHoistedVariablesInternal(virtualThis, options, alreadyVisited, new HashSet<string>());
    }

    private static IEnumerable<IValueReference<TValue>> GetHoistedVariablesInternal<TValue>(
      this IValueReference<TValue> virtualThis, IValueFetchOptions options,
      [CanBeNull] HashSet<IMetadataTypeLite> alreadyVisited,
      HashSet<string> alreadyExtracted)
      where TValue : class
    {
      // A value that is not an object yields nothing rather than throwing.
      var objReference = virtualThis.AsObjectNoThrow(options);
      if (objReference == null)
        yield break;

      var isIterator = objReference.Type.IsGeneratedType();
      foreach (var field in objReference.GetInstanceFieldReferences())
      {
        // The captured enclosing object is skipped here; GetHoistedThisReference exposes it.
        if (field.IsHoistedThisReference())
          continue;

        // generated closures just go down the rabbit hole
        if (field.IsClosureReferenceField())
        {
          alreadyVisited ??= new HashSet<IMetadataTypeLite>();
          // Visited closures are keyed by field type, so a closure chain that leads back to a type
          // already seen is entered only once and the recursion stops.
          if (!alreadyVisited.Add(field.Field.Type))
            continue;

          foreach (var closureVar in field.GetHoistedVariablesInternal(options, alreadyVisited, alreadyExtracted))
            yield return closureVar;

          continue;
        }

        var hoistedMemberName = GetHoistedVariableName(field, isIterator);
        if (hoistedMemberName == null)
          continue;

        // The first field with a given name wins; later ones, including those from deeper
        // closures, are dropped so one name shows once.
        if (!alreadyExtracted.Add(hoistedMemberName))
          continue;

        yield return new CapturedValueReferenceDecorator<TValue>(
          field,
          hoistedMemberName,
          ValueOriginKind.LocalVariable,
          ValueFlags.PinnableToTop | ValueFlags.CapturedValue);
      }
    }

    /// <summary>
    /// Returns null for fields that should not be shown: generated names outside iterators, names
    /// that yield no local, and names containing '$'.
    /// </summary>
    [CanBeNull]
    private static string GetHoistedVariableName<TValue>(
      [NotNull] IFieldValueReference<TValue> field,
      bool isIterator)
      where TValue : class
    {
      // An empty field name would throw here, since the first character is read.
      var fieldName = field.Field.Name;

      // `<>4__this` or `<>f__AnonymousType2fc1`
      if (fieldName[0] == '<')
      {
        // `<>3__x or <localz>ie1__x` in async method
        // `<sum>5__1 or <x>5__2` in iterator method

        // for async methods everything is captured into one closure.
        // we need to find out whose variable is that in order to show it only when it's "us".
        if (isIterator)
        {
          // First, try extracting just the local name so that we can perform a custom scope check for the variable.
          if (field.GetHoistedLocalFieldName(out var localName))
            return localName;
        }
      }
      // must be a real field, use as is.
      else if (!fieldName.Contains("$"))
        return fieldName;

      // Generated fields that are not iterator locals fall through to here.
      return null;
    }

    /// <summary>
    /// Unlike GetHoistedVariables, this lists only the current object's names and neither recurses
    /// into nested closures nor removes duplicates.
    /// </summary>
    public static IEnumerable<string> GetHoistedMemberNamesOf<TValue>(
      IValueReference<TValue> virtualThis, IValueFetchOptions options)
      where TValue : class
    {
      var objReference = virtualThis.AsObjectNoThrow(options);
      if (objReference == null)
        yield break;

      var isIterator = objReference.Type.IsGeneratedType();
      foreach (var field in objReference.GetInstanceFieldReferences())
      {
        if (field.IsHoistedThisReference())
          continue;

        // generated closures just go down the rabbit hole
        if (field.IsClosureReferenceField())
          continue;

        var hoistedMemberName = GetHoistedVariableName(field, isIterator);
        if (hoistedMemberName == null)
          continue;

        yield return hoistedMemberName;
      }
    }


    public static IValueReference<TValue> GetHoistedThisReference<TValue>(
      this IValueReference<TValue> physicalThis, IValueFetchOptions options)
      where TValue : class
    {
      // The search for the enclosing object starts with no visited set; the helper makes one only
      // when it meets a closure field.
      return physicalThis.GetHoistedThisReferenceImpl(options);
    }

    // used to find nested base thises
    private static IValueReference<TValue> GetHoistedThisReferenceImpl<TValue>(
      this IValueReference<TValue> physicalThis, IValueFetchOptions options,
      HashSet<IMetadataFieldLite> alreadyVisited = null)
      where TValue : class
    {
      var objReference = physicalThis.AsObjectNoThrow(options);
      if (objReference == null)
        return null;

      foreach (var field in objReference.GetInstanceFieldReferences())
      {
        if (field.IsHoistedThisReference())
          return new CapturedValueReferenceDecorator<TValue>(field, ValueReferenceNamingUtil.GetThisName(),
            ValueOriginKind.This, ValueFlags.PinnableToTop | ValueFlags.CapturedValue);

        // generated closures just go down the rabbit hole to find it - this may be a nested lambda.
        // this field may reference itself - prevent endless recursion.
        if (field.IsClosureReferenceField())
        {
          // Visited closures are keyed by field, not by type as in GetHoistedVariablesInternal.
          alreadyVisited ??= new HashSet<IMetadataFieldLite>();
          if (!alreadyVisited.Contains(field.Field))
          {
            alreadyVisited.Add(field.Field);
            var nestedThis = field.GetHoistedThisReferenceImpl(options, alreadyVisited);
            // The first enclosing object found at any depth is returned; a nested closure that
            // lacks one lets the search go on to the next field.
            if (nestedThis != null)
              return nestedThis;
          }

          continue;
        }
      }

      // Null means no captured enclosing object was found.
      return null;
    }

    private static bool IsHoistedThisReference<TValue>(this IValueReference<TValue> reference)
      where TValue : class
    {
      return reference is InstanceFieldValueReference<TValue> ifvr &&
             ifvr.Field.Name.IsHoistedThisReferenceFieldName();
    }

    private static bool IsClosureReferenceField<TValue>(this IValueReference<TValue> reference)
      where TValue : class
    {
      return reference is InstanceFieldValueReference<TValue> ifvr && ifvr.Field.Name.IsClosureReferenceFieldName();
    }

    public static bool IsClosureReferenceLocal<TValue>(this IValueReference<TValue> reference)
    {
      return reference.DefaultName.IsClosureReferenceLocalName();
    }

    public static bool IsReferenceLocalOfGeneratedClosureType<TValue>(
      this IValueReference<TValue> reference, IValueFetchOptions options)
      where TValue : class
    {
      // locals may be hoisted not only for iterators, but for plain closures as well & take it's type into account
      if (reference.IsClosureReferenceLocal())
      {
        var objRef = reference.AsObjectNoThrow(options);
        if (objRef == null)
          return false;

        // A local with a closure-reference name counts only if its runtime type is generated as
        // well.
        return objRef.Type.IsGeneratedType();
      }

      return false;
    }

    public static bool IsGeneratedTemporaryLocal<TValue>(this IValueReference<TValue> reference)
    {
      return reference.DefaultName.IsGeneratedTemporaryLocalName();
    }

    private static bool GetHoistedLocalFieldName<TValue>(this IFieldValueReference<TValue> field, [CanBeNull] out string localName)
      where TValue : class
    {
      localName = string.Empty;
      var fieldName = field.Field.Name;

      // The mcs naming style is tried first and needs no scope check.
      if (fieldName.GetHoistedLocalFieldInfoMcsStyle(out localName))
        return true;

      // optional local name + "scope" marker
      // different use sites corresponding to the same variable may get different numbering,
      // so there looks like no way to distinguish two usages of the same local in if branches
      // after state machine is built.

      if (!fieldName.GetHoistedLocalFieldInfo(out localName, out var scopeLocalIndex))
        return false;

      // we don't know the scope of an iterator local, so we cannot directly determine its visibility in the current IP.
      // so instead we just query the current IP to determine local position relative to it.
      return ((IStackFrameInternal)field.OriginatingFrame).PhysicalAdapter.ScopeMatchesCurrentIP(scopeLocalIndex - 1);
    }

    [ItemNotNull]
    public static IEnumerable<PrimaryCtorFieldValueReference<TValue>> GetPrimaryCtorFields<TValue>(
      [NotNull] IValueReference thisValueReference,
      [NotNull] IValueFetchOptions options,
      [NotNull] ILogger logger,
      [NotNull] Func<string, bool> filter)
      where TValue : class
    {
      // With no declared type nothing is yielded and an error is logged.
      var thisType = thisValueReference.DeclaredType;
      if (thisType == null)
      {
        logger.Error("Can't get type of this, primary ctor fields may be shown wrongly");
        yield break;
      }

      var fields = thisType.GetFields();

      // When no field has a primary-constructor name, this stops before the value role is fetched
      // at all.
      if (fields.All(x => !DotNetCompilerNamingUtil.IsPrimaryCtorField(x.Name)))
        yield break;

      var thisValueRole = thisValueReference.GetPrimaryRole(options);
      // A pointer-like value is dereferenced to reach the object; any other role throws.
      var objRole = thisValueRole is IObjectValueRole ovr
        ? ovr
        : thisValueRole is IPointerLikeValueRole<TValue> plvr
          ? ((IValueReference<TValue>)plvr.UnderlyingValueReference).AsObjectSafe(options)
          : throw new ArgumentOutOfRangeException();
      if (objRole == null)
        yield break;

      foreach (var field in objRole.GetInstanceFieldReferences())
      {
        // The filter receives the extracted parameter name, not the raw field name.
        if (!DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName(field.Field.Name, out var name) || !filter(name))
          continue;

        // Normally, they are instance fields
        yield return ((InstanceFieldValueReference<TValue>)field).CreatePrimaryCtorValueReference();
      }
    }
  }
}
