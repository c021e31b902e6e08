/*
 * Checks that IssueMatcherHash depends on both the SQL text and the stack: equal inputs give equal
 * hashes, and a different text or a different IL offset in the frame gives a different one.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Processing.Impl.SuspicionMatcherService;

namespace DPA.Core.Tests
{
  public class IssueMatchDataTests
  {
    // Loaded anew in each session: no ids, so only names and offsets can match them.
    private static StackTrace Stack(int ilOffset) => new(new[]
    {
      new StackFrame(new Method(new Module("App.dll"), new MethodNameParts("App.Orders", "Load", "void ()")), null, ilOffset)
    });

    /// <summary>
    /// Each call builds new payload and stack objects, so equality comes from their content, not
    /// from reference identity.
    /// </summary>
    private static IssueMatcherHash Hash(string text, int ilOffset) =>
      new IssueMatchData<SqlCommandTextIssuePayload>(new SqlCommandTextIssuePayload(text), Stack(ilOffset)).IssueMatcherHash;

    [Fact]
    public void RepeatedIssueMatchesByPayloadAndStack()
    {
      Assert.Equal(Hash("SELECT 1", 4), Hash("SELECT 1", 4));
      Assert.NotEqual(Hash("SELECT 1", 4), Hash("SELECT 2", 4));
      Assert.NotEqual(Hash("SELECT 1", 4), Hash("SELECT 1", 8));
    }
  }
}
