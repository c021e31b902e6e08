/*
 * Stores TDalIssue payloads by IssueId and indexes them by IssueMatcherHash. GetIssuesByHash
 * returns an array, so one hash can map to several issues, and removing an index entry needs both
 * the hash and the id.
 */
using System.Collections.Generic;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;

namespace DPA.Core.Storage.Impl
{
  public interface IIssuePayloadStorage<TDalIssue>
  {
    void CreateIssueHash(IssueId issueId, IssueMatcherHash issueMatcherHash);
    void RemoveIssueHash(IssueMatcherHash issueMatcherHash, IssueId issueId);

    IssueId[] GetIssuesByHash(IssueMatcherHash hash);
    IssueId CreateIssuePayload(TDalIssue dalIssue);
    void RemoveIssuePayload(IssueId issueId);
    TDalIssue GetIssuePayload(IssueId issueId);
    IEnumerator<IssueId> GetIssuesPayloadEnumerator();
  }
}
