/*
 * Describes an import of a method scope and resolves its target type against an assembly's
 * metadata. An equality comparer lets imports be deduplicated or used as keys. Resolution prefers
 * the metadata token and falls back to the qualified type name only when the token is nil.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// An import (using directive) of a method's scope: an alias, a namespace, or a type given by name or token.
  /// </summary>
  public interface IManagedImport
  {
    string Alias { get; }
    string TargetNamespace { get; }
    string TargetTypeString { get; }
    MetadataToken TargetTypeToken { get; }
  }

  public static class ManagedImportEx
  {
    /// <summary>
    /// Never returns null: every case that cannot be resolved yields NullType.Instance.
    /// </summary>
    public static IMetadataType TryResolveType(this IManagedImport import, IMetadataAssembly assembly)
    {
      var token = import.TargetTypeToken;
      if (token.IsNil)
      {
        if (import.TargetTypeString != null)
        {
          return assembly.Internals.GetTypeFromQualifiedName(import.TargetTypeString, true);
        }

        return NullType.Instance;
      }

      // Tokens from other tables, such as a method or field, are rejected here rather than passed
      // to the metadata lookup.
      if (!(token.IsTypeDef || token.IsTypeRef || token.IsTypeSpec))
      {
        return NullType.Instance;
      }

      var type = assembly.Internals.GetTypeFromToken(token);
      // A TypeDef is always re-read through its type info as a class type, even when the token
      // lookup succeeded. A TypeRef is re-read only when that lookup gave null. A TypeSpec keeps
      // the lookup result.
      if ((type == null && token.IsTypeRef) || token.IsTypeDef)
      {
        type = assembly.Internals.GetTypeInfoFromToken(token).ToClassType();
      }

      return type ?? NullType.Instance;
    }
  }

  public class ManagedImportComparer : IEqualityComparer<IManagedImport>
  {
    public static IEqualityComparer<IManagedImport> Instance { get; } = new ManagedImportComparer();

    public bool Equals(IManagedImport x, IManagedImport y)
    {
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      if (x == null)
      {
        return false;
      }

      if (y == null)
      {
        return false;
      }

      // Imports of different runtime classes never compare equal, even when all their fields are
      // identical.
      if (x.GetType() != y.GetType())
      {
        return false;
      }

      return string.Equals(x.Alias, y.Alias) && string.Equals(x.TargetNamespace, y.TargetNamespace) && string.Equals(x.TargetTypeString, y.TargetTypeString) && x.TargetTypeToken.Equals(y.TargetTypeToken);
    }

    public int GetHashCode(IManagedImport obj)
    {
      unchecked
      {
        // Null strings hash as 0, which matches string.Equals treating two nulls as equal.
        var hashCode = obj.Alias != null ? obj.Alias.GetHashCode() : 0;
        hashCode = (hashCode * 397) ^ (obj.TargetNamespace != null ? obj.TargetNamespace.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (obj.TargetTypeString != null ? obj.TargetTypeString.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ obj.TargetTypeToken.GetHashCode();
        return hashCode;
      }
    }
  }
}
