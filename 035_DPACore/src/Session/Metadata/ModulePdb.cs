/*
 * Loads a module's managed PDB and turns its debug data into a document table and per-method
 * sequence point arrays keyed by metadata token. The constructor does all the work: it resolves
 * the PDB path, builds a MethodInfo for each method with visible points, groups methods by
 * document and sorts them by source range. It then trims each point's positions so they no longer
 * reach into later methods' ranges. Positions are packed into longs by ToPosition so that ranges
 * compare by line, then column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using JetBrains.Collections;
using JetBrains.Common.Util.Metadata.PdbReader;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Util;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Session.Metadata;

public class ModulePdb : IModulePdb
{
  /// <summary>
  /// Holds the same arrays that the trimming loop later edits in place, so lookups see the trimmed
  /// positions.
  /// </summary>
  private readonly Dictionary<MetadataToken, SequencePoint[]> myMethodsMap;
  private readonly DebugDocument[]                            myDocuments;

  public ModulePdb(FileSystemPath moduleIlPath, FileSystemPath managedPdbBuildPath)
  {
    // A relative or missing PDB path is retried as the same file name in the module's directory,
    // then handed to PdbHelper when the module path is absolute; otherwise it becomes empty and no
    // PDB is read.
    if (!managedPdbBuildPath.IsAbsolute || !managedPdbBuildPath.ExistsFile)
    {
      if (!managedPdbBuildPath.IsEmpty)
      {
        managedPdbBuildPath = moduleIlPath.Directory / managedPdbBuildPath.Name;
      }

      if (!managedPdbBuildPath.IsAbsolute || !managedPdbBuildPath.ExistsFile)
      {
        managedPdbBuildPath = moduleIlPath.IsAbsolute
          ? PdbHelper.TryGetPdbFilePath(moduleIlPath)
          : FileSystemPath.Empty;
      }
    }
    
    if (!managedPdbBuildPath.IsEmpty &&
        PdbReader.ReadPdb(managedPdbBuildPath, PdbParseLevel.COMPILE_METHOD_DEBUG_INFORMATION)?.DebugData is { } info)
    {
      myMethodsMap = new Dictionary<MetadataToken, SequencePoint[]>(info.Methods.Length);

      // One slot beyond the document count, so an index equal to the count fits; larger indexes
      // grow the array below, and unfilled slots stay null.
      myDocuments  = new DebugDocument[info.Documents.Length + 1];
      foreach (DebugDocument document in info.Documents)
      {
        if (myDocuments.Length <= document.Index)
        {
          Array.Resize(ref myDocuments, document.Index + 1);
        }
        myDocuments[document.Index] = document;
      }

      var methodsByDocumentMap = new Dictionary<int, List<MetadataToken>>(info.Documents.Length);
      var methodsMap           = new Dictionary<MetadataToken, MethodInfo>(info.Methods.Length);
      var comparer             = new MethodInDocumentOrderComparer(methodsMap);
      // Methods whose points are all hidden are skipped, which guarantees that every MethodInfo
      // built here has a MethodRange.
      foreach (var debugMethod in info.Methods.Where(method => method.SequencePoints.Any(sp => !sp.IsHidden)))
      {
        var methodInfo = new MethodInfo(debugMethod);
        methodsMap.Add(debugMethod.Token, methodInfo);
        myMethodsMap.Add(debugMethod.Token, methodInfo.SequencePoints);

        // A method is filed under the document of its first sequence point, whether that point is
        // hidden or not.
        if (!methodsByDocumentMap.TryGetValue(debugMethod.SequencePoints.First().DocumentIndex, out var methodsTokens))
          methodsByDocumentMap.Add(debugMethod.SequencePoints.First().DocumentIndex, methodsTokens = new List<MetadataToken>());

        methodsTokens.Add(debugMethod.Token);
      }

      foreach (var (docIndex, methodTokens) in methodsByDocumentMap)
      {
        // After sorting, start positions never decrease, and of two methods with the same start,
        // the enclosing one comes first.
        methodTokens.Sort(comparer);

        for (int i = 0; i < methodTokens.Count; i++)
        {
          foreach (var sp in methodsMap[methodTokens[i]].SequencePoints)
          {
            // Length is re-read on each pass, so tails appended below are also checked against the
            // remaining later methods.
            for (int k = 0; k < sp.DocumentPositions.Length; k++)
            {
              var spRange = PositionToRange(sp.DocumentPositions[k]);
              for (int j = i + 1; j < methodTokens.Count; j++)
              {
                var bMethodInfo = methodsMap[methodTokens[j]];
                var mbRange     = bMethodInfo.MethodRange.Value;

                // A point starting at or after method j's end is left unchanged; the break below
                // holds for all later methods too, because they start no earlier than j.
                if (spRange.From < mbRange.To)
                {
                  // unpredicted intersection with method which isn't a parent:
                  // a) spRange.From < mbRange.To && spRange.To <= mbRange.From -> only in start of the range
                  if (spRange.To <= mbRange.From)
                    break;

                  // b) spRange.From < mbRange.To && spRange.To > mbRange.From -> start in the range and has 'tail'
                  // c) spRange.From < mbRange.To && spRange.To > mbRange.To -> start in the range and contains range
                  var tailRange = new Range(Math.Min(mbRange.To, spRange.To), Math.Max(mbRange.To, spRange.To));
                  // Example with (line,col): method j spans (15,5)-(20,6). A point at
                  // (16,1)-(21,0) keeps only the tail (20,6)-(21,0). A point at (14,1)-(22,3)
                  // keeps the prefix (14,1)-(15,5) and gains (20,6)-(22,3) as a new position.
                  if (spRange.From >= mbRange.From)
                  {
                    sp.DocumentPositions[k] = ToDocumentPosition(tailRange); // all tail
                  }
                  else
                  {
                    // cut off tail, a new document position will be added later
                    sp.DocumentPositions[k] = ToDocumentPosition(spRange.From, mbRange.From); // all prefix
                    // add tail to ranges
                    sp.DocumentPositions =
                      sp.DocumentPositions.Union(ToDocumentPosition(tailRange)).ToArray();
                  }
                  // Re-reads the shortened position so that checks against further methods use it.
                  spRange = PositionToRange(sp.DocumentPositions[k]);
                }
              }
            }
          }
        }
      }
      
      return;
    }

    myMethodsMap = new Dictionary<MetadataToken, SequencePoint[]>();
  }

  /// <summary>
  /// Pair of packed positions; overlap tests treat To as exclusive, so a range ending exactly where
  /// another starts does not overlap it.
  /// </summary>
  private struct Range : IEquatable<Range>
  {
    private long myFrom;
    private long myTo;

    public Range(long From, long To)
    {
      myFrom = From;
      myTo   = To;
    }

    public long From { readonly get => myFrom; set => myFrom = value; }
    public long To { readonly get => myTo; set => myTo = value; }

    public override readonly string ToString()
    {
      var builder = new StringBuilder();
      builder.Append("Range");
      builder.Append(" { ");
      if (PrintMembers(builder))
        builder.Append(' ');
      builder.Append('}');
      return builder.ToString();
    }

    private readonly bool PrintMembers(StringBuilder builder)
    {
      builder.Append("From = ");
      builder.Append(From);
      builder.Append(", To = ");
      builder.Append(To);
      return true;
    }

    public static bool operator !=(Range left, Range right) => !(left == right);
    public static bool operator ==(Range left, Range right) => left.Equals(right);

    public override readonly int GetHashCode()
    {
      return EqualityComparer<long>.Default.GetHashCode(myFrom) * -1521134295 +
             EqualityComparer<long>.Default.GetHashCode(myTo);
    }

    public override readonly bool Equals(object obj)
    {
      return obj is Range && Equals((Range) obj);
    }

    public readonly bool Equals(Range other)
    {
      return EqualityComparer<long>.Default.Equals(myFrom, other.myFrom) &&
             EqualityComparer<long>.Default.Equals(myTo, other.myTo);
    }

    public readonly void Deconstruct(out long From, out long To)
    {
      From = this.From;
      To   = this.To;
    }
  }

  /// <summary>
  /// Orders tokens by method start, and for equal starts by end descending. Every token compared
  /// must already be in methodsMap.
  /// </summary>
  private class MethodInDocumentOrderComparer : IComparer<MetadataToken>
  {
    private Dictionary<MetadataToken, MethodInfo> myMethods;

    public MethodInDocumentOrderComparer(Dictionary<MetadataToken, MethodInfo> methods)
    {
      myMethods = methods;
    }

    public int Compare(MetadataToken x, MetadataToken y)
    {
      var xMethodInfo = myMethods[x];
      var yMethodInfo = myMethods[y];
      return xMethodInfo.MethodRange.Value.From.CompareTo(yMethodInfo.MethodRange.Value.From) switch
      {
        0                                                                                                 =>
          yMethodInfo.MethodRange.Value.To.CompareTo(xMethodInfo.MethodRange.Value.To),
        var c                                                                                             => c,
      };
    }
  }

  /// <summary>
  /// A method's visible points, each copied with a single position, plus the span from their
  /// smallest start to their largest end; MethodRange is null only when no point is visible.
  /// </summary>
  private readonly struct MethodInfo
  {
    public readonly SequencePoint[] SequencePoints;

    public readonly Range? MethodRange;

    public MethodInfo(DebugMethod method)
    {
      MethodRange = default;
      SequencePoints = method.SequencePoints.Where(sp => !sp.IsHidden).Select((sp)
        => new SequencePoint()
           {
             DocumentIndex = sp.DocumentIndex,
             IlOffset = sp.IlOffset,
             IsHidden = sp.IsHidden,
             DocumentPositions = new[]
                                 {
                                   new DocumentPosition(sp.StartLine, sp.StartColumn, sp.EndLine, sp.EndColumn)
                                 }
           }).ToArray();
      if (!SequencePoints.IsEmpty())
      {
        var min = SequencePoints.Min((sp) => ToPosition(sp.DocumentPositions.First().StartLine,
                                                        sp.DocumentPositions.First().StartColumn));
        var max = SequencePoints.Max((sp) => ToPosition(sp.DocumentPositions.First().EndLine,
                                                        sp.DocumentPositions.First().EndColumn));
        MethodRange = ToRange(min, max);
      }
    }
  }
  

  private static Range PositionToRange(DocumentPosition documentPosition)
  {
    return new Range(
      ToPosition(documentPosition.StartLine, documentPosition.StartColumn),
      ToPosition(documentPosition.EndLine, documentPosition.EndColumn));
  }

  private static long ToPosition(int line, int column)
  {
    return ((long) line << 32 | (uint) column);
  }

  private static Range ToRange(long fromPosition, long toPosition)
  {
    return new Range(fromPosition, toPosition);
  }

  private static DocumentPosition ToDocumentPosition(long start, long end)
  {
    return ToDocumentPosition(new Range(start, end));
  }

  /// <summary>
  /// Reverses ToPosition: the high half gives the line, and the low half gives the column.
  /// </summary>
  private static DocumentPosition ToDocumentPosition(Range range)
  {
    var startLine   = (int) (range.From >> 32);
    var startColumn = (int) (range.From & uint.MaxValue);
    var endLine     = (int) (range.To >> 32);
    var endColumn   = (int) (range.To & uint.MaxValue);
    return new DocumentPosition(startLine, startColumn, endLine, endColumn);
  }

  public DebugDocument GetDebugDocument(int index)
  {
    return myDocuments[index];
  }

  /// <summary>
  /// Gives an empty array, not null, for tokens of methods without visible points.
  /// </summary>
  public SequencePoint[] GetSequencePoints(MetadataToken methodToken)
  {
    if (!myMethodsMap.TryGetValue(methodToken, out var sequencePoints))
    {
      return Array.Empty<SequencePoint>();
    }

    return sequencePoints;
  }
}
