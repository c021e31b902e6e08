using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Debug;

namespace Debugger.Common.ManagedSymbols
{
  public static class ManagedSymbolsUtil
  {
    /// <summary>Whether the document comes from the module's own symbols, not from decompiled or reflected code.</summary>
    public static bool IsInternal(this IManagedSymbolDocument document) =>
      document.Origin is DebugDataOrigin.ORIGINAL or DebugDataOrigin.ORIGINAL_LINE_ONLY or DebugDataOrigin.OriginalAssembly or DebugDataOrigin.OriginalSymbolFile;

    /// <summary>
    /// The methods of a module's document with code at the line and each one's visible sequence point there (the first from
    /// the column on): the best one, or, for a breakpoint on all methods of the line (lambdas too), each. None when no
    /// method has code at the line.
    /// </summary>
    public static IEnumerable<Tuple<IManagedSymbolMethod, IManagedSequencePoint>> ResolveBestMethodAndSequencePoints(IManagedSymbolDocument document, int line, int column, bool multiMethod)
    {
      var onLine = (document as ModuleSymbolDocument)?.Methods
        .Select(method => Tuple.Create(method, method.SequencePoints
          .Where(point => !point.IsHidden && point.StartLine <= line && point.EndLine >= line && Equals(point.Document?.Url, document.Url))
          .OrderBy(point => point.StartColumn < column ? 1 : 0).ThenBy(point => point.StartColumn).FirstOrDefault()))
        .Where(pair => pair.Item2 != null)
        .OrderBy(pair => pair.Item2.StartColumn < column ? 1 : 0).ThenBy(pair => pair.Item2.StartColumn)
        .ToList() ?? new List<Tuple<IManagedSymbolMethod, IManagedSequencePoint>>();
      return multiMethod ? onLine : onLine.Take(1);
    }

    /// <summary>The sequence point at the IL offset; with <paramref name="orPrevious"/> the last one starting at or before it.</summary>
    public static IManagedSequencePoint GetSequencePoint(this IManagedSymbolMethod method, uint offset, bool orPrevious) =>
      method.SequencePoints.Where(point => orPrevious ? point.Offset <= offset : point.Offset == offset).OrderBy(point => point.Offset).LastOrDefault();
  }
}
