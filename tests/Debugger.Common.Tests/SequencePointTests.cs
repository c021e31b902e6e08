/*
 * Checks composite sequence points and short file names, using small in-memory documents and
 * points. Merging points of one document into a composite widens its line and column span, keeps
 * the lowest offset and keeps the instructions sorted by offset. A hidden starting point is
 * replaced by the first visible one, and a point from another document is refused with an
 * exception.
 */
using System;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.IL;

namespace Debugger.Common.Tests
{
  public class SequencePointTests
  {
    /// <summary>
    /// Matches by exact string comparison of the origin url.
    /// </summary>
    private sealed class Url : ISymbolUrl
    {
      public Url(string path) => OriginUrl = path;
      public string OriginUrl { get; }
      public ShortName ShortName => ShortName.Create(OriginUrl);
      public ISymbolModuleInfo ModuleInfo => null;
      public bool Match(string path) => path == OriginUrl;
      public bool Match(ISymbolUrl url) => Match(url.OriginUrl);
    }

    private sealed class Document : IManagedSymbolDocument
    {
      public Document(string path) => Url = new Url(path);
      public ISymbolUrl Url { get; }
      public DebugDataOrigin Origin => DebugDataOrigin.ORIGINAL;
      public byte[] Checksum => null;
      public Guid LanguageId => Guid.Empty;
    }

    /// <summary>
    /// Sets every abstract member from constructor arguments, so a point's span, offset and hidden
    /// flag can be chosen freely.
    /// </summary>
    private sealed class Point : ManagedSequencePoint
    {
      public Point(IManagedSymbolDocument document, int offset, int startLine, int startColumn, int endLine, int endColumn, bool hidden = false)
      {
        Document = document; Offset = offset; StartLine = startLine; StartColumn = startColumn;
        EndLine = endLine; EndColumn = endColumn; IsHidden = hidden;
      }

      public override int StartLine { get; }
      public override int EndLine { get; }
      public override int StartColumn { get; }
      public override int EndColumn { get; }
      public override int Offset { get; }
      public override bool IsHidden { get; }
      public override IManagedSymbolDocument Document { get; }
    }

    /// <summary>
    /// Wraps a point with one instruction per offset, using the same instruction as both start and
    /// end.
    /// </summary>
    private static ExtendedSequencePoint Extended(IManagedSequencePoint point, params int[] offsets) =>
      ExtendedSequencePoint.Create(point, offsets.Select(o => ExtendedInstruction.Create(new Instruction(o), new Instruction(o))).ToList());

    [Fact]
    public void MergeWidensSpanTakesLowestOffsetAndSortsInstructions()
    {
      var doc = new Document("/src/a.cs");
      var composite = new CompositeSequencePoint(Extended(new Point(doc, 0x10, 10, 5, 10, 9), 0x10, 0x12));
      composite.MergeSequencePoint(Extended(new Point(doc, 0x4, 12, 1, 12, 3), 0x4));
      // This hidden point at 0x2 changes nothing: the assertions below still show offset 4, the
      // same span and no 0x2 instruction.
      composite.MergeSequencePoint(Extended(new Point(doc, 0x2, 1, 1, 1, 1, hidden: true), 0x2));

      Assert.Equal((10, 1, 12, 9, 0x4), (composite.StartLine, composite.StartColumn, composite.EndLine, composite.EndColumn, composite.Offset));
      Assert.Equal(new[] { 0x4, 0x10, 0x12 }, composite.Instructions.Select(i => i.Instruction.Offset));
      Assert.Contains("Offset = 4", composite.ToString());
    }

    [Fact]
    public void HiddenStartIsReplacedAndOtherDocumentThrows()
    {
      var doc = new Document("/src/a.cs");
      // The starting point is hidden and has no instructions.
      var composite = new CompositeSequencePoint(Extended(new Point(doc, 0x8, 0xFEEFEE, 0, 0xFEEFEE, 0, hidden: true)));
      composite.MergeSequencePoint(Extended(new Point(doc, 0xA, 3, 2, 3, 7), 0xA));
      // The first visible point takes over the whole span and offset, and the composite stops
      // being hidden.
      Assert.Equal((3, 2, 3, 7, false, 0xA), (composite.StartLine, composite.StartColumn, composite.EndLine, composite.EndColumn, composite.IsHidden, composite.Offset));

      // A point from another document throws, even once the composite has content.
      Assert.Throws<InvalidOperationException>(() =>
        composite.MergeSequencePoint(Extended(new Point(new Document("/src/b.cs"), 0x1, 1, 1, 1, 1))));
    }

    [Fact]
    public void ShortNameIsLastSegmentOfEitherSeparatorIgnoringCase()
    {
      // Both separators split segments, so the name is whatever follows the last one.
      Assert.Equal("a.cs", ShortName.Create(@"C:\src\dir/a.cs").Name);
      // Equal even though the directories and letter case differ.
      Assert.Equal(ShortName.Create("/x/A.CS"), ShortName.Create(@"y\a.cs"));
    }
  }
}
