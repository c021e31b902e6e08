/*
 * Tests the SQL issue nodes of the tool window: the grid row text, the max metric and the details
 * with Last and Max observed blocks. It also checks that highlighting ranges fit the details, the
 * summary text, and the ordering of record-count nodes. Issue builds a SQL command issue whose
 * last and max occurrences may come from different sessions.
 */
using System;
using System.Linq;
using System.Text;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.IDE.UI;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Tests
{
  public class SqlIssueNodeTests
  {
    /// <summary>
    /// Two sessions of the same app differ only in id and start time, so last and max can be placed
    /// in separate sessions.
    /// </summary>
    private static readonly SessionInfo ourFirst = new(new SessionId(1), "App", "/app/App", new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc));
    private static readonly SessionInfo ourSecond = new(new SessionId(2), "App", "/app/App", new DateTime(2026, 1, 3, 3, 4, 5, DateTimeKind.Utc));

    /// <summary>
    /// The last occurrence is always in ourFirst, so passing ourFirst as maxSession puts both in
    /// one session; the third occurrence slot reuses the last.
    /// </summary>
    private static Issue<SqlCommandTextIssuePayload, TOccurrence> Issue<TOccurrence>(IssueType type, TOccurrence last, TOccurrence max, SessionInfo maxSession)
      where TOccurrence : IOccurrencePayload
    {
      var method = new Method(new MethodId(3), new Module(new ModuleId(4), "App.dll"), new MethodNameParts(new MethodNamePartsId(5), "App.Orders", "Load", "void ()"), null);
      var lastOccurrence = new Occurrence<TOccurrence>(new OccurrenceId(10), last, ourFirst);
      return new Issue<SqlCommandTextIssuePayload, TOccurrence>(new IssueId(1), type, new SqlCommandTextIssuePayload("select *\r\n  from Orders"),
        lastOccurrence, new Occurrence<TOccurrence>(new OccurrenceId(11), max, maxSession), lastOccurrence,
        new StackTrace(new StackTraceId(7), new[] { new StackFrame(new StackFrameId(8), method, null, 4) }));
    }

    [Fact]
    public void CommandCountNodeShowsRowDetailsAndSummary()
    {
      var node = new SqlCommandCountIssueNode(Issue(IssueType.SqlCommandCount, new TotalCountOccurrencePayload(12), new TotalCountOccurrencePayload(40), ourSecond));

      var row = (BeRichText)node.GetGridRow(new IconHostBase());
      var text = string.Concat(row.Text.Parts.Select(p => p.Text));
      Assert.Contains("App.Orders.Load", text);
      // In the row the command's line break and indentation collapse, so "select *\r\n  from
      // Orders" shows as "select * from Orders".
      Assert.Contains("select * from Orders", text);
      // MaxMetric comes from the max occurrence's count of 40, not the last occurrence's 12.
      Assert.Equal(40, node.MaxMetric);

      // The peak came from another session, so the details show both blocks.
      var details = node.GetDetailsInfo();
      Assert.Contains("Last observed", details.CustomInfo);
      Assert.Contains("Max observed", details.CustomInfo);
      // Every highlighting range is ordered and lies inside the details text.
      Assert.All(details.Highlightings, h => Assert.True(h.Start <= h.End && h.End <= details.CustomInfo.Length));
      // The summary keeps the raw command text, line break included, followed by a newline.
      Assert.EndsWith("select *\r\n  from Orders" + Environment.NewLine, node.AppendSummary(new StringBuilder()).ToString());
    }

    [Fact]
    public void MaxBlockIsLeftOutWhenTheSameSessionHoldsBoth()
    {
      // The same payload serves as both last and max, and both are in ourFirst.
      var duration = new DurationOccurrencePayload(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(3), 2, 1, TimeSpan.FromSeconds(1));
      var node = new SqlCommandDurationIssueNode(Issue(IssueType.SqlCommandDuration, duration, duration, ourFirst));

      Assert.DoesNotContain("Max observed", node.GetDetailsInfo().CustomInfo);
    }

    [Fact]
    public void RecordCountNodesOrderByTheLastValue()
    {
      // The local builder sets the record count of the last occurrence and of the max occurrence
      // separately.
      SqlRecordCountIssueNode Node(long last, long max) => new(Issue(IssueType.SqlRecordCount,
        new SqlRecordCountOccurrencePayload(last, last, 1, 1, 10), new SqlRecordCountOccurrencePayload(max, max, 1, 1, 10), ourSecond));

      // Node(50, 60) sorts before Node(100, 100) because 50 < 100.
      Assert.True(Node(50, 60).CompareTo(Node(100, 100)) < 0);
      // Node(100, 100) sorts after Node(50, 900): only the last value counts, and the larger max
      // of 900 is ignored.
      Assert.True(Node(100, 100).CompareTo(Node(50, 900)) > 0);
    }
  }
}
