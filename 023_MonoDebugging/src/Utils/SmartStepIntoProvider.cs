/*
 * Base for smart step-into providers. It refines the candidate calls for a sequence point using
 * source text from an expression range provider, and it decides when list building must stop.
 * Subclasses build the list for a thread in GetSmartStepIntoInfo. They can pass that list to
 * CustomizeSmartStepIntoElements, which replaces the presentation and document offsets of each
 * matched element.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  public abstract class SmartStepIntoProvider : ISmartStepIntoProvider
  {
    [NotNull] protected ILogger Logger { get; }

    /// <summary>
    /// May be null, in which case customization is skipped.
    /// </summary>
    protected IExpressionRangeProvider RangeProvider { get; }

    protected SmartStepIntoProvider(
      [NotNull] ILogger logger,
      IExpressionRangeProvider rangeProvider)
    {
      Logger = logger;
      RangeProvider = rangeProvider;
    }

    protected void CustomizeSmartStepIntoElements(
      List<SmartStepIntoElement> elements,
      IManagedSequencePoint currentSequencePoint)
    {
      var provider = RangeProvider;
      if (provider == null)
        return;

      // Any failure while resolving the path or querying ranges is logged as a warning, and
      // elements updated before the failure keep their changes.
      try
      {
        var path = currentSequencePoint.Document.Url.ResolveUserPathOrConvertUrl();
        var items = provider.GetExpressionListForRange(
          path.Path,
          currentSequencePoint.StartLine,
          currentSequencePoint.StartColumn,
          currentSequencePoint.EndLineOrStartLineIfInvalid(),
          currentSequencePoint.EndColumnOrMaxValue());
        if (items.IsNullOrEmpty())
          return;

        // Matching keeps order: each call site is searched for only after the last matched
        // element. Example: with elements A, B, C and call sites B, A, C, B matches at index 1. A
        // is then skipped because no A follows index 1, and C matches at index 2.
        var elementIndex = 0;
        foreach (var callSite in items)
        {
          var index = elementIndex;
          for (; index < elements.Count; index++)
            if (elements[index].Identifier == callSite.MetadataName)
              break;

          // An unmatched call site leaves elementIndex unchanged, so later call sites can still
          // match.
          if (index >= elements.Count)
            continue;

          var element = elements[index];
          element.Presentation = TrimExpressionText(callSite.ExpressionText);
          element.DocumentStartOffset = callSite.ShortPresentationStartOffset;
          element.DocumentEndOffset = callSite.ShortPresentationEndOffset;
          elementIndex = index + 1;
        }
      }
      catch (Exception ex)
      {
        Logger.Warn(ex);
      }
    }

    private string TrimExpressionText(string expressionText)
    {
      // Flattens the text onto one line by dropping line breaks, turning tabs into spaces and
      // shrinking runs of spaces. Example: a space, a tab and a space between two words become
      // three spaces and then one.
      var result = expressionText
        .Replace("\r\n", "")
        .Replace("\n", "")
        .Replace("\t", " ");
      while (result.IndexOf("  ", StringComparison.Ordinal) >= 0)
        result = result.Replace("  ", " ");
      return result;
    }

    protected bool ShouldBreakSmartStepIntoListBuilding(MethodSpecification method)
    {
      var type = method.OwnerType.Type;
      // Only these corlib task and awaitable types count. A GetAwaiter call on one of them stops
      // list building and logs a warning.
      if (ReferenceEquals(type.Assembly?.GetCorlib(), type.Assembly) && (
        type.FullyQualifiedName == "System.Threading.Tasks.Task"
        || type.FullyQualifiedName == "System.Threading.Tasks.Task`1"
        || type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredTaskAwaitable"
        || type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredTaskAwaitable`1"
        || type.FullyQualifiedName == "System.Threading.Tasks.ValueTask"
        || type.FullyQualifiedName == "System.Threading.Tasks.ValueTask`1"
        || type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable"
        || type.FullyQualifiedName == "System.Runtime.CompilerServices.ConfiguredValueTaskAwaitable`1"))
      {
        if (method.Method.Name == "GetAwaiter")
        {
          Logger.Warn("Smart step into call chain contains 'GetAwaiter', so we should break list building");
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// F# documents always stop list building.
    /// </summary>
    protected bool ShouldBreakSmartStepIntoListBuilding(IManagedSymbolDocument symbolDocument) 
      => symbolDocument.LanguageId == Languages.FSharp;

    public abstract SmartStepIntoInfo GetSmartStepIntoInfo(long threadId);
  }
}
