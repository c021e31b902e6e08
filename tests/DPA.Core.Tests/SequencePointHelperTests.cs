using System;
using DPA.Core.Model;
using DPA.Core.Session.Metadata;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Tests
{
  public class SequencePointHelperTests
  {
    private static SequencePoint Point(int ilOffset, int line, bool hidden = false) => new()
    {
      DocumentIndex = 1, IlOffset = ilOffset, IsHidden = hidden,
      DocumentPositions = hidden ? Array.Empty<DocumentPosition>() : new[] { new DocumentPosition(line, 1, line, 9) }
    };

    private static readonly SequencePoint[] Points = { Point(0, 10), Point(5, 0, hidden: true), Point(8, 12) };

    private static int[] Lines(int ilOffset, int? next) =>
      Array.ConvertAll(SequencePointHelper.GetSequencePoint(Points, ilOffset, next, false)!.Value.DocumentPositions, p => p.StartLine);

    [Fact]
    public void FrameStandsOnTheNearestVisiblePointAndJoinsUpToTheNextInstruction()
    {
      Assert.Equal(new[] { 10 }, Lines(2, null));
      // A hidden point gives way to the next visible one.
      Assert.Equal(new[] { 12 }, Lines(6, null));
      // With the next instruction at IL 9, the frame spans the points at 0 and 8 and skips the
      // hidden one, so both lines join.
      Assert.Equal(new[] { 10, 12 }, Lines(0, 9));
      Assert.Null(SequencePointHelper.GetSequencePoint(Array.Empty<SequencePoint>(), 0, null, false));
    }
  }
}
