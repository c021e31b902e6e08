/*
 * Checks how the issue suppressor decides whether a method attribute's check id and optional
 * message id suppress one SQL command count issue. The suppressor picks a per-type suppressor from
 * a locator keyed by issue type. The issue's text is SELECT * FROM Orders and its count is 5.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Processing.Impl.CodebaseFilterService;

namespace DPA.Core.Tests
{
  public class IssueSuppressorTests
  {
    /// <summary>
    /// Only two issue types have suppressors here: SQL command count and LOH allocation.
    /// </summary>
    private static readonly IssueSuppressor ourSuppressor = new(new IssueTypeServiceLocator<IIssueTypeSuppressor>(
      new Dictionary<IssueType, IIssueTypeSuppressor>
      {
        [IssueType.SqlCommandCount] = new SqlCommandCountIssueTypeSuppressor(),
        [IssueType.AllocationLoh] = new AllocationIssueTypeSuppressor()
      }));

    // A method's attribute names its check id and, optionally, the message id parameters the issue must match.
    [Theory]
    [InlineData("DPA0006: SQL command count", null, true)]
    [InlineData("DPA0006", "Command: FROM Orders", true)]
    [InlineData("DPA0006", "Count: 10; Command: Orders", true)]
    [InlineData("DPA0006", "Command: Stock", false)]
    [InlineData("DPA0006", "Count: 3", false)]
    [InlineData("DPA0005: database", null, true)]
    [InlineData("DPA0000", null, true)]
    [InlineData("DPA0001: memory allocation", null, false)]
    [InlineData("DPA0009", null, false)]
    [InlineData("DPA9999", null, false)]
    public void CommandCountIssueIsSuppressedByItsNodeAndMatchingMessageId(string checkId, string messageId, bool suppressed)
    {
      var occurrence = new Occurrence<TotalCountOccurrencePayload>(new OccurrenceId(1), new TotalCountOccurrencePayload(5),
        new SessionInfo("/app/App", DateTime.UtcNow));
      // Command matches by substring, so FROM Orders hits the text and Stock doesn't. Count 10
      // against the issue's count of 5 suppresses, while Count 3 doesn't.
      var issue = new Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>(new IssueId(1), IssueType.SqlCommandCount,
        new SqlCommandTextIssuePayload("SELECT * FROM Orders"), occurrence, occurrence, occurrence, new StackTrace(Array.Empty<StackFrame>()));
      Assert.Equal(suppressed, ourSuppressor.SuppressedByAttributeFilter(issue, checkId, messageId));
    }
  }
}
