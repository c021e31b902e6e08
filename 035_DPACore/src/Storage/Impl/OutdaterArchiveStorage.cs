/*
 * Persists what outdating needs between runs: module and method instances as entity stores, a
 * table per module instance from method token to body hash, the active issues with their types,
 * and the method instances each active issue was seen in. Hash tables are stored as arrays of
 * pairs and handed out as fresh dictionaries. The two active-issue maps share the lock on
 * myActiveIssues, so adding or outdating an issue changes both together. The hash map locks on
 * itself, and the entity stores take no lock here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl
{
  /// <summary>
  /// What the issues archive keeps across runs to outdate issues: the module and method instances (builds and
  /// bodies) each active issue was seen in, and the IL hashes of the modules' methods.
  /// </summary>
  [UsedImplicitly]
  public class OutdaterArchiveStorage : IOutdaterArchiveStorage
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<OutdaterArchiveStorage>();
    private readonly EntityStorage<ModuleInstanceId, DalModuleInstance> myModuleInstances;
    private readonly EntityStorage<MethodInstanceId, DalMethodInstance> myMethodInstances;
    /// <summary>
    /// For each module instance, holds each method's body hash keyed by metadata token, stored as
    /// an array of pairs because the map value is an array.
    /// </summary>
    private readonly IPersistentSortedMap<ModuleInstanceId, KeyValuePair<MetadataToken, MethodBodyHash>[]> myMethodBodyHashes;
    private readonly IPersistentSortedMap<IssueId, IssueType> myActiveIssues;
    /// <summary>
    /// This map is guarded by the lock on myActiveIssues, not on itself, so it always changes
    /// together with the active-issue map.
    /// </summary>
    private readonly IPersistentSortedMap<IssueId, MethodInstanceId[]> myIssueMethodInstances;

    public OutdaterArchiveStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator)
    {
      myModuleInstances = new EntityStorage<ModuleInstanceId, DalModuleInstance>(storageScope, "ModuleInstances",
        ModuleInstanceId.UnsafeMarshaller, DalMarshallers.Unmanaged<DalModuleInstance>(), idGenerator.NextModuleInstanceId);
      myMethodInstances = new EntityStorage<MethodInstanceId, DalMethodInstance>(storageScope, "MethodInstances",
        MethodInstanceId.UnsafeMarshaller, DalMarshallers.Unmanaged<DalMethodInstance>(), idGenerator.NextMethodInstanceId);
      myMethodBodyHashes = storageScope.GetMap("MethodBodyHashes", ModuleInstanceId.UnsafeMarshaller, DalMarshallers.MethodBodyHashes);
      myActiveIssues = storageScope.GetMap("ActiveIssues", IssueId.UnsafeMarshaller, DalMarshallers.Unmanaged<IssueType>());
      myIssueMethodInstances = storageScope.GetMap("ActiveIssueMethodInstances", IssueId.UnsafeMarshaller, DalMarshallers.MethodInstanceIds);
    }

    public Dictionary<MetadataToken, MethodBodyHash> TryGetMethodBodyHashes(ModuleInstanceId moduleInstanceId)
    {
      // Builds a new dictionary from the stored array on every call. An unknown module instance
      // yields an empty dictionary rather than null, so callers can't tell it apart from one with
      // no hashes. Keys are unique because the array was made from a dictionary.
      lock (myMethodBodyHashes)
        return myMethodBodyHashes.TryGetValue(moduleInstanceId, out var hashes)
          ? hashes.ToDictionary(pair => pair.Key, pair => pair.Value)
          : new Dictionary<MetadataToken, MethodBodyHash>();
    }

    public void SetMethodBodyHashes(ModuleInstanceId moduleInstanceId, Dictionary<MetadataToken, MethodBodyHash> hashes)
    {
      lock (myMethodBodyHashes)
        myMethodBodyHashes[moduleInstanceId] = hashes.ToArray();
    }

    public ModuleInstanceId CreateModuleInstance(DalModuleInstance dalModuleInstance) => myModuleInstances.Persist(dalModuleInstance);

    public DalModuleInstance GetModuleInstance(ModuleInstanceId moduleInstanceId) => myModuleInstances.Load(moduleInstanceId);

    public void RemoveModuleInstance(ModuleInstanceId moduleInstanceId)
    {
      // The hash table is dropped along with the instance so no table is left behind for a removed
      // id; the two removals are not under one lock.
      myModuleInstances.Remove(moduleInstanceId);
      lock (myMethodBodyHashes)
        myMethodBodyHashes.Remove(moduleInstanceId);
    }

    public IKeyValueEnumerator<ModuleInstanceId, DalModuleInstance> GetModuleInstanceCleaningEnumerator(
      Func<ModuleInstanceId, bool> removeAllMatches) => myModuleInstances.GetCleaningEnumerator(removeAllMatches);

    public MethodInstanceId CreateMethodInstance(DalMethodInstance dalMethodInstance) => myMethodInstances.Persist(dalMethodInstance);

    public DalMethodInstance GetMethodInstance(MethodInstanceId methodInstanceId) => myMethodInstances.Load(methodInstanceId);

    public void RemoveMethodInstance(MethodInstanceId methodInstanceId) => myMethodInstances.Remove(methodInstanceId);

    public void UpdateMethodInstance(MethodInstanceId methodInstanceId, DalMethodInstance dalMethodInstance) =>
      myMethodInstances.Update(methodInstanceId, dalMethodInstance);

    public IKeyValueEnumerator<MethodInstanceId, DalMethodInstance> GetMethodInstanceCleaningEnumerator(
      Func<MethodInstanceId, bool> removeAllMatches) => myMethodInstances.GetCleaningEnumerator(removeAllMatches);

    public IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateActiveIssues()
    {
      // Returns a list copied under the lock, so callers can enumerate it while issues are being
      // added or outdated.
      lock (myActiveIssues)
        return myActiveIssues.ToList();
    }

    public IEnumerable<KeyValuePair<IssueId, MethodInstanceId[]>> EnumerateMethodInstancesForActiveIssues()
    {
      // This locks on myActiveIssues, the lock shared by both active-issue maps, rather than on
      // the map it reads.
      lock (myActiveIssues)
        return myIssueMethodInstances.ToList();
    }

    public MethodInstanceId[] GetMethodInstances(IssueId issueId)
    {
      // An issue with no entry yields an empty array rather than null.
      lock (myActiveIssues)
        return myIssueMethodInstances.TryGetValue(issueId, out var ids) ? ids : Array.Empty<MethodInstanceId>();
    }

    public void OutdateIssue(IssueId issueId)
    {
      lock (myActiveIssues)
      {
        // The issue leaves both maps inside one lock, so no reader sees it active without its
        // method instances.
        myActiveIssues.Remove(issueId);
        myIssueMethodInstances.Remove(issueId);
      }
    }

    public void AddActiveIssue(IssueId issueId, IssueType issueType, MethodInstanceId[] methodInstanceIds)
    {
      lock (myActiveIssues)
      {
        myActiveIssues[issueId] = issueType;
        myIssueMethodInstances[issueId] = methodInstanceIds;
      }
    }

    /// <summary>
    /// Only the method instances are replaced; the issue's type stays as it was added. Calling this
    /// for an issue that was never added stores method instances without any type entry.
    /// </summary>
    public void UpdateActiveIssue(IssueId issueId, MethodInstanceId[] methodInstanceIds)
    {
      lock (myActiveIssues)
        myIssueMethodInstances[issueId] = methodInstanceIds;
    }

    public void LogStatistics() => ourLogger.Info(
      $"Module instances: {myModuleInstances.Count}, method instances: {myMethodInstances.Count}, active issues: {myActiveIssues.Count}");
  }
}
