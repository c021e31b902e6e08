/*
 * Looks up fields, properties and instance methods on an object role by name or predicate,
 * optionally walking up its chain of base roles. Each lookup delegates to one of two recursive
 * BaseThroughSearch helpers. One takes a finder returning a single match; the other takes a finder
 * returning a sequence and throws if one level yields more than one item. The search stops at the
 * first level that produces a result, so a member on a derived role hides a same-named one on a
 * base. The OrThrow variants wrap the nullable lookups and raise InvalidOperationException when
 * nothing is found.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public static class IObjectValueRoleEx
  {
    /// <summary>
    /// Names are matched by the set's default case-sensitive string comparison. Matches go through
    /// the sequence helper, so two matching fields on one level throw instead of one being picked.
    /// </summary>
    private static IFieldValueReference<TValue> GetInstanceFieldReferenceImpl<TValue>([NotNull] this IObjectValueRole<TValue> role, HashSet<string> names, bool searchInBases = false) where TValue : class
    {
      return BaseThroughSearch(
        role,
        searchInBases,
        (IObjectValueRole<TValue> r) => r.GetInstanceFieldReferences(field => names.Contains(field.Name)),
        (IObjectValueRole<TValue> b) => b.Base);
    }
    
    [CanBeNull]
    public static IFieldValueReference<TValue> GetInstanceFieldReference<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string[] names,
      bool searchInBases = false) where TValue : class
    {
      // Duplicate names in the array collapse in the set, and a field matching any one of them is
      // enough.
      return GetInstanceFieldReferenceImpl(role, new HashSet<string>(names), searchInBases);
    }

    [NotNull]
    public static IFieldValueReference<TValue> GetInstanceFieldReferenceOrThrow<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string[] names,
      bool searchInBases = false) where TValue : class
    {
      return role.GetInstanceFieldReference(names, searchInBases) ??
             throw new InvalidOperationException($"The requested field with names: {names} was not found");
    }
    
    public static IFieldValueReference<TValue> GetInstanceFieldReference<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string name,
      bool searchInBases = false) where TValue : class
    {
      return GetInstanceFieldReferenceImpl(role, new HashSet<string> {name}, searchInBases);
    }

    public static IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      Func<IMetadataPropertyLite, bool> filter,
      bool searchInBases = false) where TValue : class
    {
      // Unlike the other lookups, only the immediate base is added, not its ancestors. Matches
      // from both levels are concatenated without deduplication, so a name declared on both can
      // appear twice.
      if (!searchInBases)
      {
        return role.GetInstancePropertyReferences(filter);
      }

      var @base = role.Base;
      if (@base == null)
      {
        return role.GetInstancePropertyReferences(filter);
      }

      return Enumerable.Concat(role.GetInstancePropertyReferences(filter), @base.GetInstancePropertyReferences(filter));
    }
    
    [CanBeNull]
    public static IPropertyValueReference<TValue> GetInstancePropertyReference<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string[] names,
      bool searchInBases = false) where TValue : class
    {
      return role.GetInstancePropertyReferenceImpl(new HashSet<string>(names), searchInBases);
    }
    
    [CanBeNull]
    public static IPropertyValueReference<TValue> GetInstancePropertyReference<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string name,
      bool searchInBases = false) where TValue : class
    {
      return role.GetInstancePropertyReferenceImpl(new HashSet<string> {name}, searchInBases);
    }
    
    [CanBeNull]
    private static IPropertyValueReference<TValue> GetInstancePropertyReferenceImpl<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      HashSet<string> names,
      bool searchInBases = false) where TValue : class
    {
      // Follows the same one-match-per-level rule as the field lookup: more than one matching
      // property on a level throws.
      return BaseThroughSearch(
        role,
        searchInBases,
        (IObjectValueRole<TValue> r) => r.GetInstancePropertyReferences(property => names.Contains(property.Name)),
        (IObjectValueRole<TValue> r) => r.Base);
    }
    
    [CanBeNull]
    public static IValueReference GetInstanceFieldReference(
      [NotNull] this IObjectValueRole role,
      string name,
      bool searchInBases = false)
    {
      // Here the finder applies FirstOrDefault itself, so the single-result helper is used.
      // Several matches on one level return the first instead of throwing, unlike the generic
      // overloads.
      return BaseThroughSearch<IValueReference, IObjectValueRole>(
        role,
        searchInBases,
        (IObjectValueRole r) => r.GetInstanceFieldReferences(field => field.Name == name).FirstOrDefault(),
        r => r.Base);
    }
    
    [NotNull]
    public static IValueReference GetInstanceFieldReferenceOrThrow(
      [NotNull] this IObjectValueRole role,
      string name,
      bool searchInBases = false)
    {
      return role.GetInstanceFieldReference(name, searchInBases) ??  
             throw new InvalidOperationException("The requested field with name: " + name+ " was not found");
    }
    
    [NotNull]
    public static IFieldValueReference<TValue> GetInstanceFieldReferenceOrThrow<TValue>(
      [NotNull] this IObjectValueRole<TValue> role,
      string name,
      bool searchInBases = false) where TValue : class
    {
      return role.GetInstanceFieldReference(name, searchInBases) ??
             throw new InvalidOperationException(
               "The requested field with name: " + name + " was not found");
    }

    [CanBeNull]
    public static IValueReference GetInstanceFieldReference(
      [NotNull] this IObjectValueRole role,
      HashSet<string> names,
      bool searchInBases = false)
    {
      // Shares the first-match behaviour of the single-name overload, but a field matching any
      // name in the set qualifies.
      return BaseThroughSearch<IValueReference, IObjectValueRole>(
        role,
        searchInBases,
        (IObjectValueRole r) => r.GetInstanceFieldReferences(field => names.Contains(field.Name)).FirstOrDefault(),
        r => r.Base);
    }
    
    [CanBeNull]
    public static IValueReference GetInstancePropertyReference(
      [NotNull] this IObjectValueRole role,
      string name,
      bool searchInBases = false)
    {
      // The finder returns a sequence, so this resolves to the sequence helper, and two matching
      // properties on one level throw.
      return BaseThroughSearch<IValueReference, IObjectValueRole>(
        role,
        searchInBases,
        (IObjectValueRole r) => r.GetInstancePropertyReferences(field => field.Name == name),
        r => r.Base);
    }

    /// <summary>
    /// Throws when no method matches anywhere in the hierarchy; the SafeIfNotFound variant returns
    /// null instead.
    /// </summary>
    public static IValueReference GetInstanceMethodInvocationReference([NotNull] this IObjectValueRole role,
      [NotNull] Func<IMetadataMethodLite, bool> filter,
      params IValueReference[] arguments) =>
      DoGetInstanceMethodInvocationReference(role, filter, null, arguments);
    
    public static IValueReference GetInstanceMethodInvocationReferenceSafeIfNotFound([NotNull] this IObjectValueRole role,
      [NotNull] Func<IMetadataMethodLite, bool> filter,
      params IValueReference[] arguments) =>
      DoGetInstanceMethodInvocationReference(role, filter, null, arguments, nullIfNotFound: true);

    public static IValueReference GetInstanceMethodInvocationReference([NotNull] this IObjectValueRole role,
      [NotNull] Func<IMetadataMethodLite, bool> filter, [NotNull] IMetadataTypeLite[] methodGenericArgs,
      params IValueReference[] arguments) =>
      DoGetInstanceMethodInvocationReference(role, filter, methodGenericArgs, arguments);

    private static IValueReference DoGetInstanceMethodInvocationReference(
      [NotNull] this IObjectValueRole role,
      [NotNull] Func<IMetadataMethodLite, bool> filter,
      [CanBeNull] IMetadataTypeLite[] methodGenericArgs,
      IValueReference[] arguments,
      bool nullIfNotFound = false)
    {
      // Bases are always searched here, whatever the caller wants. Each level lists the methods of
      // its own metadata type. More than one non-static match on a level throws, and the nearest
      // level with exactly one match wins.
      var method = BaseThroughSearch<IMetadataMethodLite, IObjectValueRole>(
        role,
        true,
        (IObjectValueRole r) =>
        {
          var array =  r.ReifiedType.MetadataType.GetMethods().Where(m => !m.IsStatic && filter(m)).ToArray();

          if (array.Length > 1)
          {
            throw new InvalidOperationException("More than one method were selected by the filter");
          }

          return array
            .FirstOrDefault(m => !m.IsStatic && filter(m));
        },
        r => r.Base);

      if (method == null)
      {
        if (nullIfNotFound)
        {
          return null;
        }
        throw new InvalidOperationException("Found no method corresponding to the filter");
      }

      // The invocation reference is built on the original role even when the method was found on a
      // base. When generic arguments are given, the method is instantiated first through
      // MakeGenericMethod.
      return role.GetInstanceMethodInvocationReference(
        methodGenericArgs == null
          ? method
          : method.MakeGenericMethod(methodGenericArgs),
        arguments);
    }

    /// <summary>
    /// Walks from this role through Base until it reaches a role whose Type equals expectedType.
    /// Reaching a null role throws ArgumentException, including when the starting role itself is
    /// null.
    /// </summary>
    public static IObjectValueRole<TValue> FindRoleByHierarchy<TValue>(this IObjectValueRole<TValue> role,
      IMetadataTypeLite expectedType) where TValue : class
    {
      while (true)
      {
        if (role == null)
        {
          throw new ArgumentException($"Can't find object role corresponding to {expectedType}");
        }
        
        if (role.Type.Equals(expectedType))
        {
          return role;
        }

        role = role.Base;
      }
    }
    
    [CanBeNull]
    private static TRes BaseThroughSearch<TRes, TRole>(
      [NotNull] this TRole role,
      bool searchInBases,
      Func<TRole, TRes> referenceFinder,
      Func<TRole, TRole> baseGetter) where TRole : IObjectValueRole
    {
      // Example: role A has base B, and the field exists only on B. With searchInBases true, A's
      // finder returns null, baseGetter yields B, and the recursion returns B's field. With
      // searchInBases false, the first result is returned even if it is null.
      var found = referenceFinder(role);
      if (!searchInBases) return found;

      if (found == null)
      {
        var @base = baseGetter(role);

        if (@base != null)
        {
          return BaseThroughSearch(
            @base,
            searchInBases,
            referenceFinder,
            baseGetter);
        }
      }

      return found;
    }
    
    [CanBeNull]
    private static TRes BaseThroughSearch<TRes, TRole>(
      [NotNull] this TRole role,
      bool searchInBases,
      Func<TRole, IEnumerable<TRes>> referenceFinder,
      Func<TRole, TRole> baseGetter) where TRole : IObjectValueRole
    {
      // The sequence is materialised so that the count check and the first-item read enumerate it
      // once. The duplicate check runs before bases are considered, so it throws even when
      // searchInBases is false.
      var found = referenceFinder(role).ToList();
      if (found.Count > 1)
      {
        throw new InvalidOperationException(
          "There are more than one reference on current role that matches the criteria");
      }

      var result = found.FirstOrDefault();

      if (!searchInBases) return result;

      // The recursion ends when a level yields a result or when the base getter returns null; in
      // the second case null comes back.
      if (result == null)
      {
        var @base = baseGetter(role);

        if (@base != null)
        {
          return BaseThroughSearch(
            @base,
            searchInBases,
            referenceFinder,
            baseGetter);
        }
      }

      return result;
    }
  }
}
