/*
 * Adds string-based overloads to IHeapView so callers can query heap instances by a
 * namespace-qualified type name instead of a metadata type object. Each overload parses the name
 * with TypeNamesUtil and converts the result to a lite metadata type. It then forwards that type,
 * with the paging and cancellation arguments unchanged, to the matching IHeapView method. The file
 * also declares a debugger exception for a heap whose state is reported inconsistent.
 */
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Client.HeapView
{
  public static class HeapViewExt
  {
    [NotNull, ItemNotNull]
    public static IEnumerable<IValue> GetValuesForInstancesOf(
      [NotNull] this IHeapView heapView, [NotNull] string typeNameWithNamespace,
      Paging? paging = null, CancellationToken? token = null)
    {
      return heapView.GetValuesForInstancesOf(
        GetTypeFromName(typeNameWithNamespace), paging, token);
    }

    [NotNull, ItemNotNull]
    public static IEnumerable<IValueReference> GetReferencesForInstancesOf(
      [NotNull] this IHeapView heapView, [NotNull] string typeNameWithNamespace,
      Paging? paging = null, CancellationToken? token = null)
    {
      return heapView.GetReferencesForInstancesOf(
        GetTypeFromName(typeNameWithNamespace), paging, token);
    }

    [NotNull, ItemNotNull]
    public static IEnumerable<IValueReference> GetReferencesForInstancesAndDescendantsOf(
      [NotNull] this IHeapView heapView, [NotNull] string typeNameWithNamespace,
      Paging? paging = null, CancellationToken? token = null)
    {
      return heapView.GetReferencesForInstancesAndDescendantsOf(
        GetTypeFromName(typeNameWithNamespace), paging, token);
    }

    [NotNull, ItemNotNull]
    public static IEnumerable<IValue> GetValuesForInstancesAndDescendantsOf(
      [NotNull] this IHeapView heapView, [NotNull] string typeNameWithNamespace,
      Paging? paging = null, CancellationToken? token = null)
    {
      return heapView.GetValuesForInstancesAndDescendantsOf(
        GetTypeFromName(typeNameWithNamespace), paging, token);
    }

    /// <summary>
    /// This is the one conversion shared by all four overloads: the parsed type name becomes an
    /// IMetadataTypeLite through ToLite, and what happens on a malformed name is decided by
    /// TypeNamesUtil.
    /// </summary>
    [NotNull]
    private static IMetadataTypeLite GetTypeFromName([NotNull] string typeNameWithNamespace)
    {
      return TypeNamesUtil.ParseTypeName(typeNameWithNamespace).ToLite();
    }
  }

  /// <summary>
  /// Both constructors only pass the message, and the inner exception where given, through to
  /// DebuggerException.
  /// </summary>
  public class InconsistentHeapStateException : DebuggerException
  {
    public InconsistentHeapStateException(string message) : base(message)
    {
    }

    public InconsistentHeapStateException(string message, System.Exception inner)
      : base(message, inner)
    {
    }
  }
}
