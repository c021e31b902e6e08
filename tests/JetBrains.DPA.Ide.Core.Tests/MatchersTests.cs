/*
 * Tests Matchers.Create, which turns the search text and per-type toggles into a matcher over
 * issues. Plain text matches the frame's method name or the payload, ignoring case, and a type
 * switched off hides its issues. Text built by GenerateSequencePointSearchString matches issues
 * that have a frame at one of the listed sequence points. The type and stack-frame matchers stay
 * null when their input does not call for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using JetBrains.DPA.Ide.Core.Presentation;

namespace JetBrains.DPA.Ide.Core.Tests
{
  public class MatchersTests
  {
    /// <summary>
    /// Every issue type is switched on, so tests that do not toggle types see no type filtering.
    /// </summary>
    private static readonly Dictionary<IssueType, bool> ourAllOn = Enum.GetValues<IssueType>().ToDictionary(type => type, _ => true);

    /// <summary>
    /// Builds an allocation issue with one frame at the given method and sequence point id; one
    /// occurrence fills all three occurrence slots.
    /// </summary>
    private static Issue Allocation(IssueType type, string method, long sequencePoint)
    {
      var session = new SessionInfo(new SessionId(1), "App", "/app/App", DateTime.UtcNow);
      var frame = new StackFrame(new Method(new Module("App.dll"), new MethodNameParts("App.Orders", method, "")),
        new SequencePoint(new SequencePointId(sequencePoint), new[] { new DocumentPosition(1, 1, 1, 2) }, new Document("/app/Orders.cs", Guid.Empty, null)), 0);
      var occurrence = new Occurrence<AllocationOccurrencePayload>(new OccurrenceId(1), new AllocationOccurrencePayload(100), session);
      return new Issue<AllocationIssuePayload, AllocationOccurrencePayload>(new IssueId(1), type, new AllocationIssuePayload("System.Byte[]"),
        occurrence, occurrence, occurrence, new StackTrace(new[] { frame }));
    }

    [Fact]
    public void SearchTextMatchesTheMethodOrThePayloadIgnoringCase()
    {
      // The lower-case "orders.load" matches the type App.Orders and the method Load.
      var matchers = Matchers.Create("orders.load", ourAllOn, new IssuePayloadFilterMatcher());
      Assert.True(matchers.Match(Allocation(IssueType.AllocationLoh, "Load", 1)));
      Assert.False(matchers.Match(Allocation(IssueType.AllocationLoh, "Save", 1)));
      // "byte[]" matches the payload's type name System.Byte[], even though the method does not
      // match.
      Assert.True(Matchers.Create("byte[]", ourAllOn, new IssuePayloadFilterMatcher()).Match(Allocation(IssueType.AllocationLoh, "Save", 1)));
      // With all types on and plain text, neither a type matcher nor a stack-frame matcher is
      // created.
      Assert.Null(matchers.IssueTypeMatcher);
      Assert.Null(matchers.StackFrameMatcher);
    }

    [Fact]
    public void TypeTogglesTurnedOffHideTheirIssues()
    {
      var enabled = new Dictionary<IssueType, bool>(ourAllOn) { [IssueType.AllocationLoh] = false };
      var matchers = Matchers.Create("", enabled, new IssuePayloadFilterMatcher());
      Assert.NotNull(matchers.IssueTypeMatcher);
      Assert.False(matchers.Match(Allocation(IssueType.AllocationLoh, "Load", 1)));
      Assert.True(matchers.Match(Allocation(IssueType.AllocationClosure, "Load", 1)));
    }

    [Fact]
    public void StackFrameSearchMatchesIssuesWithAFrameAtOneOfItsSequencePoints()
    {
      // The search string lists sequence point ids 7 and 9.
      var text = Matchers.GenerateSequencePointSearchString(new[] { new SequencePointId(7), new SequencePointId(9) });
      Assert.True(Matchers.IsSequencePointSearchString(text));
      Assert.False(Matchers.IsSequencePointSearchString("Load"));
      var matchers = Matchers.Create(text, ourAllOn, new IssuePayloadFilterMatcher());
      Assert.NotNull(matchers.StackFrameMatcher);
      Assert.True(matchers.Match(Allocation(IssueType.AllocationLoh, "Load", 9)));
      // Id 8 is not among 7 and 9, so the issue is hidden.
      Assert.False(matchers.Match(Allocation(IssueType.AllocationLoh, "Load", 8)));
    }

    [Fact]
    public void StackFrameSearchSkipsWhatIsNotANumber()
    {
      Assert.False(Matchers.Create("frames:abc", ourAllOn, new IssuePayloadFilterMatcher()).Match(Allocation(IssueType.AllocationLoh, "Load", 9)));
      // Entries that are not numbers are skipped: "abc" alone leaves no id and matches nothing,
      // while "x,9" still matches id 9.
      Assert.True(Matchers.Create("frames:x,9", ourAllOn, new IssuePayloadFilterMatcher()).Match(Allocation(IssueType.AllocationLoh, "Load", 9)));
    }
  }
}
