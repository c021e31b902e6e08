/*
 * Archives session issues and signals when an archived issue becomes outdated. Callers can remove
 * entries by id or walk the archive as pairs of id and type.
 */
using System.Collections.Generic;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using JetBrains.DataFlow;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public interface IIssuesArchive
  {
    ISignal<IssueId> OnIssueOutdated { get; }
    void AddIssue(SessionIssue matchedIssue, ISession session);
    void RemoveIssue(IssueId issueId);

    /// <summary>
    /// Yields pairs of IssueId and IssueType, and takes a token so a long walk can be cancelled.
    /// </summary>
    IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateArchive(CancellationToken cancellationToken);
  }
}
