using System.Text;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using JetBrains.Rider.Model;

namespace DPA.Core.Actions
{
  /// <summary>
  /// An issue as the IDE shows it: the issue's type, stack and sessions, with its details and summary texts.
  /// </summary>
  public abstract class IssueNode
  {
    protected IssueNode(Issue issue)
    {
      Issue = issue;
    }

    public Issue Issue { get; }

    public IssueId IssueId => Issue.IssueId;

    public IssueType IssueType => Issue.Type;

    public StackTrace StackTrace => Issue.StackTrace;

    /// <summary>
    /// The method the issue was raised in: the top frame's.
    /// </summary>
    public MethodNameParts MethodNameParts => StackTrace.StackFrames[0].UserMethod.NameParts;

    /// <summary>
    /// The module of the method the issue was raised in.
    /// </summary>
    public Module Module => StackTrace.StackFrames[0].UserMethod.Module;

    public SessionInfo LastSessionInfo => Issue.LastOccurrence.SessionInfo;

    public SessionInfo MaxSessionInfo => Issue.MaxOccurrence.SessionInfo;

    public abstract long MaxMetric { get; }

    public abstract string StackTraceTabName { get; }

    public abstract IssueDetailsInfo GetDetailsInfo();

    public abstract StringBuilder AppendSummary(StringBuilder stringBuilder);
  }
}
