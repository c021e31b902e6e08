/*
 * For one issue type, keeps each issue's payload under an id drawn from the id generator, plus an
 * index from matcher hash to the issue ids that share that hash. Both persistent maps have names
 * suffixed with the issue type, so each type gets its own pair of maps in the storage scope. Each
 * map is guarded by a lock on the map itself, and the hash index is rewritten as a whole array on
 * every add or remove.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// Payloads of one issue type under new issue ids, and the issues of each matcher hash.
  /// </summary>
  [UsedImplicitly]
  public class IssuePayloadStorage<TDalIssue> : IIssuePayloadStorage<TDalIssue> where TDalIssue : unmanaged
  {
    private readonly IIdGenerator myIdGenerator;
    private readonly IPersistentSortedMap<IssueId, TDalIssue> myPayloads;
    private readonly IPersistentSortedMap<IssueMatcherHash, IssueId[]> myIssuesByHash;

    public IssuePayloadStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator, IssueType issueType)
    {
      myIdGenerator = idGenerator;
      myPayloads = storageScope.GetMap("IssuePayloads" + issueType, IssueId.UnsafeMarshaller, DalMarshallers.Unmanaged<TDalIssue>());
      myIssuesByHash = storageScope.GetMap("IssueHashes" + issueType, IssueMatcherHash.UnsafeMarshaller, DalMarshallers.IssueIds);
    }

    public void CreateIssueHash(IssueId issueId, IssueMatcherHash issueMatcherHash)
    {
      // The id is appended without a duplicate check, so calling this twice with the same id and
      // hash stores it twice, e.g. [5] becomes [5, 5]. GetIssuesByHash takes the same lock again,
      // which the reentrant Monitor allows.
      lock (myIssuesByHash)
        myIssuesByHash[issueMatcherHash] = GetIssuesByHash(issueMatcherHash).Append(issueId).ToArray();
    }

    public void RemoveIssueHash(IssueMatcherHash issueMatcherHash, IssueId issueId)
    {
      lock (myIssuesByHash)
      {
        // Every copy of the id is removed. When none remain, the key is dropped rather than left
        // holding an empty array, so GetIssuesByHash returns an empty array in both cases.
        var issues = GetIssuesByHash(issueMatcherHash).Where(id => id != issueId).ToArray();
        if (issues.Length == 0)
          myIssuesByHash.Remove(issueMatcherHash);
        else
          myIssuesByHash[issueMatcherHash] = issues;
      }
    }

    public IssueId[] GetIssuesByHash(IssueMatcherHash hash)
    {
      lock (myIssuesByHash)
        return myIssuesByHash.TryGetValue(hash, out var issues) ? issues : new IssueId[0];
    }

    public IssueId CreateIssuePayload(TDalIssue dalIssue)
    {
      // The id is drawn before the lock is taken; only the map write is serialized.
      var issueId = myIdGenerator.NextIssueId();
      lock (myPayloads)
        myPayloads[issueId] = dalIssue;
      return issueId;
    }

    public void RemoveIssuePayload(IssueId issueId)
    {
      lock (myPayloads)
        myPayloads.Remove(issueId);
    }

    public TDalIssue GetIssuePayload(IssueId issueId)
    {
      lock (myPayloads)
        return myPayloads[issueId];
    }

    public IEnumerator<IssueId> GetIssuesPayloadEnumerator()
    {
      // The keys are copied into a list under the lock, so the caller walks a snapshot that later
      // adds and removes don't touch.
      lock (myPayloads)
        return myPayloads.Select(pair => pair.Key).ToList().GetEnumerator();
    }
  }
}
