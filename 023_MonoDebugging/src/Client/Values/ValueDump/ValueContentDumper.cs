/*
 * Produces a flat, breadth-first dump of a value tree, capped at a fixed number of entries.
 * Starting from the root's children, each dequeued entity gets a dotted path built from its
 * parent's path and its own key name. Only entities that are IValue<TValue> are recorded, with
 * their type name, display text and detail flag, and only those can add their children to the
 * queue. Cancellation is checked once per dequeued entity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Utils.Extensions;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.Values.ValueDump;

public abstract class ValueContentDumper<TValue> : IValueContentDumper
{
  private static readonly ILogger ourLogger = Logger.GetLogger<ValueEntityDumpInfo>();
  /// <summary>
  /// Upper bound on recorded entries, also used as the list's initial capacity. Children still
  /// queued when it is reached are dropped.
  /// </summary>
  private const int MEMBERS_NUMBER_THRESHOLD = 50;

  public IReadOnlyList<ValueEntityDumpInfo> DumpValue(IValueEntity value, IPresentationOptions options,
    CancellationToken token)
  {
    return CollectMembersByBfs(value, options, token);
  }

  public static IReadOnlyList<ValueEntityDumpInfo> CollectMembersByBfs(IValueEntity rootNode,
    IPresentationOptions options, CancellationToken cancellationToken)
  {
    using var b = ourLogger.PerformanceCookie("ValueContentDumper.CollectMembersByBfs");
    var rootPrefix = rootNode.GetKeyPresentation(options).KeyName;
    // The root itself is not recorded. Only its children seed the queue, each prefixed with the
    // root's key name.
    var queue = new Queue<ParentPrefixAndChild>(rootNode.GetChildren(options)
      .Select(x => new ParentPrefixAndChild(rootPrefix, x)));
    var result = new List<ValueEntityDumpInfo>(MEMBERS_NUMBER_THRESHOLD);
    // The cap counts recorded entries only, so dequeued entities that are not IValue<TValue> do
    // not use it up.
    while (queue.Any() && result.Count < MEMBERS_NUMBER_THRESHOLD)
    {
      cancellationToken.ThrowIfCancellationRequested();
      var (parentPrefix, child) = queue.Dequeue();
      var currentKeyPresentation = child.GetKeyPresentation(options);
      // For example, root key "obj", child "Field" and grandchild "X" give the path "obj.Field.X".
      var currentValueFullPath = parentPrefix + "." + currentKeyPresentation.KeyName;
      if (child is IValue<TValue> currentValue)
      {
        var currentValueReference = currentValue.ValueReference;
        var currentValuePresentation = currentValue.GetValuePresentation(options);
        // Prefers the reified type of the reference's primary role, and falls back to the declared
        // type when that wrapped lookup yields null.
        var currentValueDeclaredType = ourLogger.CatchAsAlgorithmError(() =>
          currentValueReference.GetPrimaryRole(options).ReifiedType.MetadataType) ?? currentValueReference.DeclaredType;
        var declaredTypeName = currentValueDeclaredType.FormatCSharp(options);
        var displayValue = currentValuePresentation.DisplayValue;
        var parentTag = currentKeyPresentation.ParentTag;
        // A missing detail mark is recorded as false.
        var canBeDetailed = currentValuePresentation.CanBeDetailed() ?? false;
        result.Add(new ValueEntityDumpInfo(parentTag, declaredTypeName, currentValueFullPath,
          currentKeyPresentation.KeyName, displayValue, canBeDetailed));
        // Expansion differs from the recorded flag: a missing mark still allows expansion, and
        // only an explicit false blocks it. Types implementing IEnumerable are never expanded,
        // matched by the interface's simple name.
        if (currentValuePresentation.CanBeDetailed() != false &&
            !currentValueReference.DeclaredType.GetBaseTypesAndInterfacesRecursivelyAndSelf().Any(x =>
              x.Name == typeof(System.Collections.IEnumerable).Name))
          queue.EnqueueRange(currentValue.GetChildren(options)
            .Select(x => new ParentPrefixAndChild(currentValueFullPath, x)));
      }
    }

    return result;
  }

  private record struct ParentPrefixAndChild(string ParentPrefix, IValueEntity Child);
}
