/*
 * Grows one sequence point out of several that share a source document, widening its line and
 * column span and keeping the lowest IL offset. The constructor copies the first point. Each
 * MergeSequencePoint call then widens the span and gathers the IL instructions of every merged
 * point into one list, kept sorted by instruction offset.
 */
using System;
using System.Collections.Generic;

namespace Debugger.Common.ManagedSymbols
{
  public class CompositeSequencePoint : ManagedSequencePoint
  {
    public override int StartLine => myStartLine;
    public override int EndLine => myEndLine;
    public override int StartColumn => myStartColumn;
    public override int EndColumn => myEndColumn;
    public override int Offset => myOffset;
    public override bool IsHidden => myIsHidden;
    public override IManagedSymbolDocument Document => myDocument;

    private int myStartLine;
    private int myEndLine;
    private int myStartColumn;
    private int myEndColumn;
    private int myOffset;
    private bool myIsHidden;
    private IManagedSymbolDocument myDocument;
    /// <summary>
    /// This list only grows, because Copy appends rather than replaces. Instructions from a hidden
    /// point that was later reinitialised therefore stay in the list.
    /// </summary>
    private readonly List<ExtendedInstruction> myInstructions = new List<ExtendedInstruction>();

    public IReadOnlyList<ExtendedInstruction> Instructions => myInstructions;

    public CompositeSequencePoint(ExtendedSequencePoint sequencePoint)
    {
      Copy(sequencePoint);
    }

    public void MergeSequencePoint(ExtendedSequencePoint sequencePoint)
    {
      // Hidden incoming points are ignored entirely, so they change neither the span, the offset
      // nor the instructions.
      if (sequencePoint.SequencePoint.IsHidden)
      {
        return;
      }

      if (!Document.Url.Match(sequencePoint.SequencePoint.Document.Url))
      {
        throw new InvalidOperationException($"Could not merge sequencePoint with URL {sequencePoint.SequencePoint.Document.Url} to sequencePoint with URL {Document.Url}");
      }

      // Could be situation when we have case:
      // - file1.cs line: 13 this call is exact line on debug
      // - merged line files2.cs 1: 6 lambda with some call
      //
      // So just reinit in such case
      if (IsHidden)
      {
        Copy(sequencePoint);
      }
      else
      {
        // Each bound is widened on its own. Merging 12:1–12:30 at offset 4 into 10:5–10:20 at
        // offset 8 gives 10:1–12:30 at offset 4.
        myStartLine = Math.Min(sequencePoint.SequencePoint.StartLine, myStartLine);
        myStartColumn = Math.Min(sequencePoint.SequencePoint.StartColumn, StartColumn);
        myEndLine = Math.Max(sequencePoint.SequencePoint.EndLine, EndLine);
        myEndColumn = Math.Max(sequencePoint.SequencePoint.EndColumn, EndColumn);
        AddInstructions(sequencePoint.Instructions);
      }


      // This runs after either branch, so even after a reinit the offset stays the smallest seen
      // so far.
      myOffset = Math.Min(sequencePoint.SequencePoint.Offset, Offset);
    }

    private void Copy(ExtendedSequencePoint sequencePoint)
    {
      myStartLine = sequencePoint.SequencePoint.StartLine;
      myEndLine = sequencePoint.SequencePoint.EndLine;
      myStartColumn = sequencePoint.SequencePoint.StartColumn;
      myEndColumn = sequencePoint.SequencePoint.EndColumn;
      myOffset = sequencePoint.SequencePoint.Offset;
      myIsHidden = sequencePoint.SequencePoint.IsHidden;
      myDocument = sequencePoint.SequencePoint.Document;
      AddInstructions(sequencePoint.Instructions);
    }

    private void AddInstructions(IEnumerable<ExtendedInstruction> instructions)
    {
      myInstructions.AddRange(instructions);
      // Re-sorting after every append keeps Instructions ordered by IL offset, whatever order the
      // merges come in.
      myInstructions.Sort((first, second) => first.Instruction.Offset.CompareTo(second.Instruction.Offset));
    }
  }
}
