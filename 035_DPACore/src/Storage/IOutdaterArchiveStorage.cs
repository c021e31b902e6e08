/*
 * Archives module instances, method instances and active issues, each with create, get and remove
 * by id. It also stores method body hashes per module instance, keyed by metadata token. An active
 * issue links an IssueId to an IssueType and an array of method instance ids, set by
 * AddActiveIssue and changed by UpdateActiveIssue.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing.Impl;
using DPA.Core.Storage.Dal;
using JetBrains.Application.PersistentMap;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Storage
{
  public interface IOutdaterArchiveStorage
  {
    Dictionary<MetadataToken, MethodBodyHash> TryGetMethodBodyHashes(ModuleInstanceId moduleInstanceId);

    void SetMethodBodyHashes(
      ModuleInstanceId moduleInstanceId, 
      Dictionary<MetadataToken, MethodBodyHash> hashes);
    
    ModuleInstanceId CreateModuleInstance(DalModuleInstance dalModuleInstance);
    
    DalModuleInstance GetModuleInstance(ModuleInstanceId moduleInstanceId);
    
    void RemoveModuleInstance(ModuleInstanceId moduleInstanceId);
    
    IKeyValueEnumerator<ModuleInstanceId, DalModuleInstance> GetModuleInstanceCleaningEnumerator(
      System.Func<ModuleInstanceId, bool> removeAllMatches);
    
    MethodInstanceId CreateMethodInstance(DalMethodInstance dalMethodInstance);
    
    DalMethodInstance GetMethodInstance(MethodInstanceId methodInstanceId);
    
    void RemoveMethodInstance(MethodInstanceId methodInstanceId);

    void UpdateMethodInstance(MethodInstanceId methodInstanceId, DalMethodInstance dalMethodInstance);
    
    IKeyValueEnumerator<MethodInstanceId, DalMethodInstance> GetMethodInstanceCleaningEnumerator(
      System.Func<MethodInstanceId, bool> removeAllMatches);
    
    /// <summary>
    /// There are two enumerations over active issues: one pairs each issue with its IssueType, the
    /// other with its method instance ids.
    /// </summary>
    IEnumerable<KeyValuePair<IssueId, IssueType>> EnumerateActiveIssues();

    IEnumerable<KeyValuePair<IssueId, MethodInstanceId[]>> EnumerateMethodInstancesForActiveIssues();

    MethodInstanceId[] GetMethodInstances(IssueId issueId);

    /// <summary>
    /// Takes only the id, whereas AddActiveIssue needs the IssueType and the method instances up
    /// front.
    /// </summary>
    void OutdateIssue(IssueId issueId);
    void AddActiveIssue(IssueId issueId, IssueType issueType, MethodInstanceId [] methodInstanceIds);
    void UpdateActiveIssue(IssueId issueId, MethodInstanceId[] methodInstanceIds);
    
    void LogStatistics();
  }
}
