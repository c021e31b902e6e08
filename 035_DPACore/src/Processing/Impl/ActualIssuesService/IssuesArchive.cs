/*
 * Keeps an in-memory index of archived issues, linking each issue to the method bodies in its
 * stack trace, and mirrors every change to IOutdaterArchiveStorage. The index is nested by module
 * file name, then module MVID, then type and method name, then IL body hash. Issues enter through
 * AddIssue for new matches or TryLoadIssue for ones already stored, and leave through RemoveIssue.
 * When a new build of a module arrives, Outdate compares recorded body hashes with the build's
 * current ones: issues on bodies that vanished are removed and signalled through OnIssueOutdated,
 * and surviving bodies move under one module instance for the new MVID. Per-module token-to-hash
 * caches are written to storage when the lifetime ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Collections;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  /// <summary>
  /// Issues and method instances reference each other both ways: each MethodInstance holds the
  /// issues it appears in, and each IssueLocation lists its method instances, so every removal has
  /// to update both sides.
  /// </summary>
  public class IssuesArchive : IIssuesArchive, IOutdater
  {
    /// <summary>
    /// Bundles the known builds of one module file name, keyed by MVID; after Outdate runs for a
    /// name, its group holds one instance or is gone.
    /// </summary>
    private class ModuleGroup
    {
      public readonly SortedList<Guid, ModuleInstance> ModulesByMvid;

      public ModuleGroup(string name, StringId nameId)
      {
        Name           = name;
        NameId         = nameId;
        ModulesByMvid = new SortedList<Guid, ModuleInstance>();
      }

      public string Name { get; }
      public StringId NameId { get; }
    }

    /// <summary>
    /// One build of a module, identified by its MVID and storage id, holding the method groups that
    /// have issue entries plus a token-to-hash cache for that build.
    /// </summary>
    private class ModuleInstance
    {
      public readonly Dictionary<TypeFqnAndMethodName, MethodGroup>
        MethodGroupsByName;

      /// <summary>
      /// CalculateIlHashes reads and fills this cache, CacheHashes adds the new build's hashes
      /// during Outdate, and PersistHashesCache writes it to storage.
      /// </summary>
      public readonly Dictionary<MetadataToken, MethodBodyHash>
        MethodHashCache;

      public ModuleInstance(
        ModuleGroup                             moduleGroup, Guid mvid,
        ModuleInstanceId                        id,
        Dictionary<MetadataToken, MethodBodyHash> methodHashCache = null)
      {
        ModuleGroup        = moduleGroup;
        Mvid               = mvid;
        Id                 = id;
        MethodGroupsByName = new Dictionary<TypeFqnAndMethodName, MethodGroup>();

        // A cache loaded from storage is adopted as is; null means nothing was stored, so an empty
        // one is started.
        MethodHashCache =
          methodHashCache ?? new Dictionary<MetadataToken, MethodBodyHash>();
      }

      public ModuleGroup ModuleGroup { get; }
      public Guid Mvid { get; }
      public ModuleInstanceId Id { get; }

      public static string GetModuleName(IModuleMetadata module)
      {
        return module.ModulePath.Name;
      }

      /// <summary>
      /// Assigns by indexer rather than Add, so tokens already cached are overwritten instead of
      /// throwing.
      /// </summary>
      public void CacheHashes(
        List<KeyValuePair<MetadataToken, MethodBodyHash>> caches)
      {
        foreach (var (token, hash) in caches) MethodHashCache[token] = hash;
      }
    }

    /// <summary>
    /// All recorded bodies of one type and method name within a module instance, keyed by body
    /// hash, so each distinct body version has a single MethodInstance per build.
    /// </summary>
    private class MethodGroup
    {
      public readonly Dictionary<MethodBodyHash, MethodInstance>
        MethodsByHash;

      public MethodGroup(
        ModuleInstance moduleInstance,
        TypeFqnAndMethodName typeFqnAndMethodName, StringId typeId,
        StringId nameId)
      {
        ModuleInstance         = moduleInstance;
        TypeFqnAndMethodName   = typeFqnAndMethodName;
        TypeId                 = typeId;
        NameId                 = nameId;
        MethodsByHash          = new Dictionary<MethodBodyHash, MethodInstance>();
      }

      public ModuleInstance ModuleInstance { get; }
      public TypeFqnAndMethodName TypeFqnAndMethodName { get; }
      public StringId TypeId { get; }
      public StringId NameId { get; }
    }

    private class MethodInstance
    {
      public readonly Dictionary<IssueId, IssueLocation> Issues
        = new Dictionary<IssueId, IssueLocation>();

      public MethodInstance(
        MethodGroup methodGroup, MethodBodyHash methodBodyHash,
        MethodInstanceId id)
      {
        MethodGroup    = methodGroup;
        MethodBodyHash = methodBodyHash;
        Id             = id;
      }

      public MethodBodyHash MethodBodyHash { get; }
      public MethodInstanceId Id { get; }
      /// <summary>
      /// Settable because Outdate moves surviving instances into the same-named group of another
      /// module instance while keeping their storage id.
      /// </summary>
      public MethodGroup MethodGroup { get; set; }
    }

    /// <summary>
    /// The method instances an issue was seen in; the same object is the value in each of those
    /// instances' Issues, so either side leads to the other.
    /// </summary>
    private class IssueLocation
    {
      public readonly List<MethodInstance> Entries
        = new List<MethodInstance>();
    }

    private static readonly ILogger ourLogger =
      Logger.GetLogger<IssuesArchive>();

    private readonly IOutdaterArchiveStorage myOutdaterArchiveStorage;
    private readonly IStringStorage          myStringStorage;

    /// <summary>
    /// Keyed by module file name, the same string stored as ModuleGroup.Name.
    /// </summary>
    private readonly Dictionary<string, ModuleGroup> myModuleGroups =
      new Dictionary<string, ModuleGroup>();

    /// <summary>
    /// Only issues added or loaded in this session; stored issues that were never loaded are
    /// outdated through RemoveNotLoadedIssue instead.
    /// </summary>
    private readonly Dictionary<IssueId, IssueLocation> myIssues =
      new Dictionary<IssueId, IssueLocation>();

    /// <summary>
    /// Position of the loops in Outdate and OutdateMethodGroup; RemoveIssueEntry reads it so it
    /// does not change dictionaries those loops are enumerating. Outside Outdate the group name is
    /// null.
    /// </summary>
    private string          myIteratingModuleGroupName;
    private Guid            myIteratingModuleMvid;
    private TypeFqnAndMethodName myIteratingMethodGroupName;
    private MethodBodyHash       myIteratingMethodHash;

    public IssuesArchive(
      Lifetime lifetime, IOutdaterArchiveStorage outdaterArchiveStorage,
      IStringStorage stringStorage)
    {
      myOutdaterArchiveStorage = outdaterArchiveStorage;
      myStringStorage          = stringStorage;
      OnIssueOutdated          = new Signal<IssueId>(nameof(OnIssueOutdated));
      // On termination the hash caches of the module instances still in the index are stored, and
      // TryLoadIssue hands them back to new ModuleInstance objects later.
      lifetime.OnTermination(PersistHashesCache);
    }

    private void PersistHashesCache()
    {
      foreach (var (_, moduleGroup) in myModuleGroups)
      {
        foreach (var (_, moduleInstance) in moduleGroup.ModulesByMvid)
        {
          myOutdaterArchiveStorage.SetMethodBodyHashes(
            moduleInstance.Id, moduleInstance.MethodHashCache);
        }
      }
    }

    public ISignal<IssueId> OnIssueOutdated { get; }

    /// <summary>
    /// Traces the whole index, issues first and then the module tree, so state before and after
    /// AddIssue and Outdate can be compared.
    /// </summary>
    private void DumpState()
    {
      ourLogger.Trace("<<<");

      ourLogger.Trace("Issues:");
      foreach (var (issueId, issueLocation) in myIssues)
      {
        ourLogger.Trace($"\tIssueID: {issueId}");

        ourLogger.Trace(
          $"\t\tMethodInstanceIds: {string.Join(", ", issueLocation.Entries.Select(a => a.Id.ToString()))}");
      }

      ourLogger.Trace("Modules:");
      foreach (var (groupName, group) in myModuleGroups)
      {
        ourLogger.Trace($"\tModuleGroup {groupName}");
        foreach (var (mvid, module) in group.ModulesByMvid)
        {
          ourLogger.Trace($"\t\tModuleInstance {module.Id} {mvid}");
          foreach (var (typeAndMethodName, methodGroup)
            in module.MethodGroupsByName)
          {
            ourLogger.Trace($"\t\t\tMethodGroup {typeAndMethodName}");
            foreach (var (ilHash, methodInstance) in methodGroup.MethodsByHash)
            {
              ourLogger.Trace(
                $"\t\t\t\tMethodInsatnce {methodInstance.Id} IssueIds: {string.Join(", ", methodInstance.Issues.Select(a => a.Key.ToString()))}");
            }
          }
        }
      }

      ourLogger.Trace(">>>");
    }

    /// <summary>
    /// Sets the IL hash of each persisted method of the module in the session, taking it from the
    /// module instance's cache when present and otherwise computing it from metadata and caching
    /// it. The metadata is Lazy, so it is only loaded on the first cache miss; a method whose hash
    /// cannot be computed gets none.
    /// </summary>
    public void CalculateIlHashes(
      Lazy<IModuleMetadata> metadata, MetadataModule module,
      ISession session)
    {
      var    sessionMethods = session.Metadata.SessionMethods;
      var moduleInstance = GetOrCreateModuleInstance(module.Path.Name, module.Mvid);

      foreach (var (token, id) in module.Methods)
      {
        if (!sessionMethods.IsMethodPersisted(id)) continue;

        if (moduleInstance.MethodHashCache.TryGetValue(token, out var hash))
        {
          sessionMethods.SetMethodIlHash(id, hash);
        }
        else if (metadata.Value.TryCalculateHash(token, out hash))
        {
          // Add cannot meet a duplicate key here because the token missed the cache just above.
          sessionMethods.SetMethodIlHash(id, hash);
          moduleInstance.MethodHashCache.Add(token, hash);
        }
      }
    }

    public IEnumerable<KeyValuePair<IssueId, IssueType>>
      EnumerateArchive(CancellationToken cancellationToken)
    {
      return myOutdaterArchiveStorage.EnumerateActiveIssues();
    }

    /// <summary>
    /// Rebuilds the in-memory path of one stored issue, reusing any module group, module instance,
    /// method group or method instance already in the index and creating the missing ones from
    /// stored records; nothing is written to storage. Any exception is logged and reported as
    /// false, and the issue is then not registered, which includes an issue already loaded, since
    /// myIssues.Add throws on the duplicate key.
    /// </summary>
    public bool TryLoadIssue(IssueId issueId)
    {
      try
      {
        ourLogger.Trace($"Load issue issueId:{issueId}");
        var issueLocation = new IssueLocation();
        foreach (var methodInstanceId in myOutdaterArchiveStorage
         .GetMethodInstances(issueId))
        {
          var methodInstance = myOutdaterArchiveStorage
           .GetMethodInstance(methodInstanceId);

          var moduleInstance = myOutdaterArchiveStorage
           .GetModuleInstance(methodInstance.ModuleInstanceId);

          ourLogger.Trace(
            $"Issue location issueId:{issueId} moduleInstanceId:{methodInstance.ModuleInstanceId} methodInstanceId:{methodInstanceId}");

          var moduleName = myStringStorage.LoadString(moduleInstance.NameId);
          if (!myModuleGroups.TryGetValue(moduleName, out var moduleGroup))
          {
            moduleGroup = new ModuleGroup(moduleName, moduleInstance.NameId);
            myModuleGroups.Add(moduleName, moduleGroup);
          }

          if (!moduleGroup.ModulesByMvid.TryGetValue(
                moduleInstance.MVID, out var moduleInstance2))
          {
            // A new instance takes the record's storage id and whatever hash cache was stored for
            // it.
            moduleInstance2 = new ModuleInstance(
              moduleGroup, moduleInstance.MVID,
              methodInstance.ModuleInstanceId,
              myOutdaterArchiveStorage.TryGetMethodBodyHashes(
                methodInstance.ModuleInstanceId));

            moduleGroup.ModulesByMvid.Add(
              moduleInstance.MVID, moduleInstance2);
          }

          var typeAndMethodName = new TypeFqnAndMethodName(
            myStringStorage.LoadString(methodInstance.TypeId),
            myStringStorage.LoadString(methodInstance.NameId));
          if (!moduleInstance2.MethodGroupsByName.TryGetValue(
                typeAndMethodName, out var methodGroup))
          {
            methodGroup = new MethodGroup(
              moduleInstance2, typeAndMethodName, methodInstance.TypeId,
              methodInstance.NameId);
            moduleInstance2.MethodGroupsByName.Add(
              typeAndMethodName, methodGroup);
          }

          // If the index already holds a body with this hash under the same name and build, that
          // instance is reused and methodInstanceId is not attached to it.
          if (!methodGroup.MethodsByHash.TryGetValue(
                methodInstance.MethodBodyHash, out var methodInstance2))
          {
            methodInstance2 = new MethodInstance(
              methodGroup, methodInstance.MethodBodyHash, methodInstanceId);
            methodGroup.MethodsByHash.Add(
              methodInstance.MethodBodyHash, methodInstance2);
          }

          // An issue that maps twice to the same body is linked only once.
          if (!methodInstance2.Issues.ContainsKey(issueId))
          {
            methodInstance2.Issues.Add(issueId, issueLocation);
            issueLocation.Entries.Add(methodInstance2);
          }
        }

        myIssues.Add(issueId, issueLocation);
        ourLogger.Trace($"Load issue issueId:{issueId} done");
      }
      catch (Exception ex)
      {
        ourLogger.Error(ex, $"Issue issueId:{issueId} loading failed");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Links one frame's method body to an issue, creating the module instance, method group and
    /// method instance in memory and in storage when missing. Type and name strings are persisted
    /// only when a new method group is created; a new method instance record carries the group's
    /// string ids, the module instance id and the hash.
    /// </summary>
    private void AddMethod(
      Method method, Guid mvid, MethodBodyHash ilHash, IssueId issueId,
      IssueLocation issueLocation)
    {
      var moduleInstance = GetOrCreateModuleInstance(method.Module.Name, mvid);

      var typeAndMethodName = new TypeFqnAndMethodName(method);
      var methodGroup = moduleInstance.MethodGroupsByName.TryGetValue(typeAndMethodName, out var methodGroupTemp)
                          ? methodGroupTemp
                          : null;
      if (methodGroup == null)
      {
        var typeId = myStringStorage.PersistString(method.NameParts.NamespaceAndType);
        var nameId = myStringStorage.PersistString(method.NameParts.Name);

        methodGroup = new MethodGroup(moduleInstance, typeAndMethodName, typeId.Id, nameId.Id);
        moduleInstance.MethodGroupsByName.Add(typeAndMethodName, methodGroup);
      }

      if (!methodGroup.MethodsByHash.TryGetValue(
            ilHash, out var methodInstance))
      {
        var methodInstanceId = myOutdaterArchiveStorage.CreateMethodInstance(
          new DalMethodInstance(
            methodGroup.TypeId, methodGroup.NameId,
            moduleInstance.Id, ilHash));

        methodInstance =
          new MethodInstance(methodGroup, ilHash, methodInstanceId);

        methodGroup.MethodsByHash.Add(ilHash, methodInstance);

        ourLogger.Trace(
          $"CreateMethodInstance for issueId:{issueId} moduleInstanceId:{moduleInstance.Id} methodInstanceId:{methodInstanceId}");
      }

      // A method in several frames links once; for a stack A, B, A the issue gets entries A and B.
      if (!methodInstance.Issues.ContainsKey(issueId))
      {
        methodInstance.Issues.Add(issueId, issueLocation);
        issueLocation.Entries.Add(methodInstance);
      }
    }

    /// <summary>
    /// Finds or creates the group for a module name and the instance for an MVID, persisting the
    /// name string and a module instance record only on creation.
    /// </summary>
    private ModuleInstance GetOrCreateModuleInstance(
      string moduleName, Guid mvid)
    {
      if (!myModuleGroups.TryGetValue(moduleName, out var moduleGroup))
      {
        var moduleNameId = myStringStorage.PersistString(moduleName);
        moduleGroup = new ModuleGroup(moduleName, moduleNameId.Id);
        myModuleGroups.Add(moduleName, moduleGroup);
      }

      if (!moduleGroup.ModulesByMvid.TryGetValue(mvid, out var moduleInstance))
      {
        var moduleInstanceId =
          myOutdaterArchiveStorage.CreateModuleInstance(
            new DalModuleInstance(mvid, moduleGroup.NameId));

        ourLogger.Trace(
          $"CreateModuleInstance moduleInstanceId:{moduleInstanceId}");

        moduleInstance =
          new ModuleInstance(moduleGroup, mvid, moduleInstanceId);
        moduleGroup.ModulesByMvid.Add(mvid, moduleInstance);
      }

      return moduleInstance;
    }

    /// <summary>
    /// Registers a newly matched issue: each stack frame method with a known module MVID and IL
    /// hash becomes an entry, and the issue is stored as active with the ids of its method
    /// instances. Adding to myIssues comes first, so a duplicate issue id throws before any record
    /// is created.
    /// </summary>
    public void AddIssue(SessionIssue matchedIssue, ISession session)
    {
      var sessionModules = session.Metadata.SessionModules;
      var sessionMethods = session.Metadata.SessionMethods;

      ourLogger.Trace($"AddIssue.{matchedIssue.IssueId}");
      DumpState();
      var issueLocation = new IssueLocation();
      myIssues.Add(matchedIssue.IssueId, issueLocation);

      foreach (var method in matchedIssue.StackTrace.StackFrames
                                         .WhereNotNull()
                                         .Select(frame => frame.Method))
      {
        // Frames whose module has no MVID or an empty one are skipped, so this path never keys a
        // module instance by the empty GUID; frames without an IL hash are skipped too.
        if (!sessionModules.TryGetModuleMvid(method.Module, out var mvid))
          continue;
        if (mvid == Guid.Empty) continue;
        if (!sessionMethods.TryGetMethodIlHash(method, out var ilHash)) continue;
        AddMethod(
          method, mvid, ilHash, matchedIssue.IssueId, issueLocation);
      }

      // An issue with no usable frames is still stored as active, with an empty array of method
      // instances.
      myOutdaterArchiveStorage.AddActiveIssue(
        matchedIssue.IssueId, matchedIssue.Type,
        issueLocation.Entries.Select(a => a.Id).ToArray());

      ourLogger.Trace($"AddIssue.{matchedIssue.IssueId} done");
      DumpState();
    }

    /// <summary>
    /// Only marks the stored issue outdated; the in-memory index is left untouched.
    /// </summary>
    public void RemoveNotLoadedIssue(IssueId issueId)
    {
      ourLogger.Trace($"RemoveNotLoadedIssue issueId:{issueId}");
      myOutdaterArchiveStorage.OutdateIssue(issueId);
    }

    /// <summary>
    /// Unlinks a loaded issue from memory and storage; an unknown id only logs a warning.
    /// </summary>
    public void RemoveIssue(IssueId issueId)
    {
      ourLogger.Trace($"RemoveIssue issueId:{issueId}");
      if (!myIssues.TryGetValue(issueId, out var issueLocation))
      {
        ourLogger.Warn("Issue with id {0} not found", issueId);
        return;
      }

      // The issue leaves myIssues before its entries are unlinked, so a second RemoveIssue for it
      // finds nothing and returns.
      myIssues.Remove(issueId);
      myOutdaterArchiveStorage.OutdateIssue(issueId);

      foreach (var methodInstance in issueLocation.Entries)
        RemoveIssueEntry(issueId, methodInstance);
    }

    /// <summary>
    /// Removes one issue from one method instance and prunes nodes left empty, without touching a
    /// dictionary that Outdate is enumerating. The flags compare this entry with the iteration
    /// position: the currently iterated instance is left as is, an instance in the current method
    /// group keeps its place in MethodsByHash, and a group in the current build keeps its place in
    /// MethodGroupsByName. Empty module instances are not pruned here.
    /// </summary>
    private void RemoveIssueEntry(IssueId issueId, MethodInstance methodInstance)
    {
      var methodGroup = methodInstance.MethodGroup;
      var moduleInstance = methodGroup.ModuleInstance;
      // Outside Outdate the iterating group name is null, so this is true for any named group and
      // every level may be pruned.
      var iterationModuleOver = moduleInstance.ModuleGroup.Name != myIteratingModuleGroupName ||
                                moduleInstance.Mvid != myIteratingModuleMvid;
      var iterationMethodGroupOver =
        iterationModuleOver || methodGroup.TypeFqnAndMethodName != myIteratingMethodGroupName;

      // This is the instance whose Issues OutdateMethodGroup is enumerating; its storage record is
      // removed there instead.
      if (!iterationMethodGroupOver &&
          methodInstance.MethodBodyHash == myIteratingMethodHash)
      {
        ourLogger.Trace(
          $"RemoveIssueEntry do nothing issueId:{issueId} methodInstanceId:{methodInstance.Id}");
        return;
      }

      ourLogger.Trace(
        $"RemoveIssueEntry don't update methodInstance issueId:{issueId} methodInstanceId:{methodInstance.Id}");

      methodInstance.Issues.Remove(issueId);
      // Example: an issue linked to bodies X and Y of the group being iterated, with X being
      // outdated, loses its link to Y here, but Y stays in MethodsByHash even when empty because
      // that dictionary is being enumerated.
      if (methodInstance.Issues.Count != 0 || !iterationMethodGroupOver)
        return;

      methodGroup.MethodsByHash.Remove(methodInstance.MethodBodyHash);
      ourLogger.Trace(
        $"RemoveIssueEntry remove methodInstance issueId:{issueId} methodInstanceId:{methodInstance.Id}");
      myOutdaterArchiveStorage.RemoveMethodInstance(methodInstance.Id);
      // The method group is dropped only when it has no bodies left and lies outside the build
      // being iterated.
      if (methodGroup.MethodsByHash.Count != 0 || !iterationModuleOver)
        return;
      moduleInstance.MethodGroupsByName.Remove(
        methodGroup.TypeFqnAndMethodName);
    }

    /// <summary>
    /// Reconciles the index with a newly loaded build of a module: every other recorded build with
    /// the same file name is compared, method group by method group, against the new build's body
    /// hashes, and old builds' storage records are removed as they are processed. Afterwards the
    /// group holds only the new build's instance, or is dropped when nothing survived.
    /// </summary>
    public void Outdate(IModuleMetadata module)
    {
      ourLogger.Trace($"StartOutdate: {module.ModulePath}");
      DumpState();

      // Hashes can only be read from a loaded image body, so otherwise nothing is done; names with
      // no recorded issues are skipped too.
      if (!module.IsImageBodyLoaded) return;

      string moduleName = ModuleInstance.GetModuleName(module);
      if (!myModuleGroups.TryGetValue(moduleName, out var outdatingModuleGroup))
        return;

      myIteratingModuleGroupName = moduleName;

      // A known new build reuses its instance; otherwise a record is created but the instance
      // joins ModulesByMvid only at the end, so the loop below does not enumerate it. An empty
      // MVID always gets a fresh instance.
      if (module.MVID == Guid.Empty ||
          !outdatingModuleGroup.ModulesByMvid.TryGetValue(
            module.MVID, out var targetModuleInstance))
      {
        var targetModuleInstanceId = myOutdaterArchiveStorage.CreateModuleInstance(
            new DalModuleInstance(module.MVID, outdatingModuleGroup.NameId));

        targetModuleInstance = new ModuleInstance(
          outdatingModuleGroup, module.MVID, targetModuleInstanceId);
      }

      foreach (var (mvid, outdatingModule) in outdatingModuleGroup.ModulesByMvid)
      {
        // The target build itself is not outdated; with an empty MVID no build is skipped.
        if (module.MVID != Guid.Empty && module.MVID == mvid) continue;
        myIteratingModuleMvid = mvid;

        ourLogger.Trace($"Outdating moduleInstanceId:{outdatingModule.Id}");
        foreach (var (typeAndMethodName, outdatingMethodGroup) in
          outdatingModule.MethodGroupsByName)
        {
          myIteratingMethodGroupName = typeAndMethodName;
          // Hashes of the new build's methods with this type and method name; they are also cached
          // on the target so CalculateIlHashes can reuse them.
          var hashes = module.GetMethodsHashes(typeAndMethodName);
          targetModuleInstance.CacheHashes(hashes);

          OutdateMethodGroup(outdatingMethodGroup, hashes, targetModuleInstance);
        }

        // Survivors were already re-pointed to the target in AddSurvivedMethod, so the old build's
        // record can go.
        myOutdaterArchiveStorage.RemoveModuleInstance(outdatingModule.Id);
      }

      // Clearing drops the old in-memory builds with their outdated instances; when the target got
      // no method groups the whole module group is removed, and a later issue for this name
      // creates it again.
      if (targetModuleInstance.MethodGroupsByName.Count != 0)
      {
        outdatingModuleGroup.ModulesByMvid.Clear();
        outdatingModuleGroup.ModulesByMvid.Add(
          targetModuleInstance.Mvid, targetModuleInstance);
      }
      else
      {
        myModuleGroups.Remove(moduleName);
      }

      // Resets the iteration position so RemoveIssue calls outside Outdate prune every level.
      myIteratingModuleGroupName = null;
      ourLogger.Trace($"FinishOutdate: {module.ModulePath}");
      DumpState();
    }

    /// <summary>
    /// Splits a method group of an old build into bodies still present in the new build and bodies
    /// that are not. Issues on a vanished body are removed and signalled and its record deleted;
    /// surviving bodies move into the same-named group of the target. Example: old hashes h1 and h2
    /// against new hashes [h2] remove h1's issues and move h2; an empty hash list outdates every
    /// body.
    /// </summary>
    private void OutdateMethodGroup(
      MethodGroup outdatingMethodGroup,
      List<KeyValuePair<MetadataToken, MethodBodyHash>> hashes,
      ModuleInstance targetModule)
    {
      var survivedMethods = new List<MethodInstance>(
        outdatingMethodGroup.MethodsByHash.Count);

      foreach (var (outdatingMethodHash, outdatingMethod) in
        outdatingMethodGroup.MethodsByHash)
      {
        myIteratingMethodHash = outdatingMethodHash;
        if (hashes.All(a => a.Value != outdatingMethodHash))
        {
          foreach (var (outdatingIssueId, outdatingIssueLocation)
            in outdatingMethod.Issues)
          {
            // RemoveIssue also unlinks the issue from other method instances; its link to the
            // current body is left for this loop.
            RemoveIssue(outdatingIssueId);
            OnIssueOutdated.Fire(outdatingIssueId);
          }

          myOutdaterArchiveStorage.RemoveMethodInstance(outdatingMethod.Id);
          ourLogger.Trace($"OutdateMethodGroup remove methodInstanceId:{outdatingMethod.Id}");
        }
        else
        {
          survivedMethods.Add(outdatingMethod);
        }
      }

      // The target method group is created only when something survives, so a fully vanished name
      // gets no group in the new build.
      if (survivedMethods.Count != 0)
        AddSurvivedMethod(
          survivedMethods, GetTargetMethodGroup(targetModule, outdatingMethodGroup));

      // Resets the hash so later RemoveIssueEntry calls do not treat a body as the one being
      // iterated.
      myIteratingMethodHash = default(MethodBodyHash);
    }

    /// <summary>
    /// Moves surviving instances into the target group: a hash not yet present there is moved with
    /// its storage id kept, while a hash already present is merged into the existing instance and
    /// the survivor's record is deleted. Survivors come from one MethodsByHash, so their hashes are
    /// distinct and cannot collide with each other.
    /// </summary>
    private void AddSurvivedMethod(
      List<MethodInstance> survivedMethods, MethodGroup targetMethodGroup)
    {
      void MoveMethod(MethodInstance survivedMethod)
      {
        ourLogger.Trace(
          $"Move method methodInstanceId:{survivedMethod.Id} from moduleInstanceId:{survivedMethod.MethodGroup.ModuleInstance.Id} to moduleInstance:{targetMethodGroup.ModuleInstance.Id}");
        // Both the in-memory instance and its storage record are re-pointed to the target build,
        // so issue links to this instance stay valid.
        survivedMethod.MethodGroup = targetMethodGroup;
        targetMethodGroup.MethodsByHash.Add(
          survivedMethod.MethodBodyHash, survivedMethod);

        myOutdaterArchiveStorage.UpdateMethodInstance(
          survivedMethod.Id,
          new DalMethodInstance(
            targetMethodGroup.TypeId, targetMethodGroup.NameId,
            targetMethodGroup.ModuleInstance.Id,
            survivedMethod.MethodBodyHash));
      }

      // Re-links every issue of the survivor to the existing instance, skipping issues it already
      // has, and rewrites each stored issue's instance list without the survivor.
      void MoveIssues(MethodInstance survivedMethod, MethodInstance existingMethod)
      {
        foreach (var (issueId, issueLocation) in survivedMethod.Issues)
        {
          if (!existingMethod.Issues.ContainsKey(issueId))
          {
            existingMethod.Issues.Add(issueId, issueLocation);
            issueLocation.Entries.Add(existingMethod);
            ourLogger.Trace($"Move issue issueId:{issueId} to methodInstanceId:{existingMethod.Id}");
          }

          issueLocation.Entries.Remove(survivedMethod);
          ourLogger.Trace($"Move issue issueId:{issueId} from methodInstanceId:{survivedMethod.Id}");

          myOutdaterArchiveStorage.UpdateActiveIssue(
            issueId, issueLocation.Entries.Select(a => a.Id).ToArray());
        }
      }

      foreach (var survivedMethod in survivedMethods)
      {
        if (!targetMethodGroup.MethodsByHash.TryGetValue(
          survivedMethod.MethodBodyHash, out var existingMethod))
        {
          MoveMethod(survivedMethod);
        }
        else
        {
          MoveIssues(survivedMethod, existingMethod);
          myOutdaterArchiveStorage.RemoveMethodInstance(survivedMethod.Id);
        }
      }
    }

    /// <summary>
    /// Finds or creates the target build's group with the same name, reusing the old group's string
    /// ids so no strings are persisted again.
    /// </summary>
    private MethodGroup GetTargetMethodGroup(
      ModuleInstance targetModule, MethodGroup outdatingMethodGroup)
    {
      if (!targetModule.MethodGroupsByName.TryGetValue(
            outdatingMethodGroup.TypeFqnAndMethodName,
            out var targetMethodGroup))
      {
        targetMethodGroup = new MethodGroup(
          targetModule, outdatingMethodGroup.TypeFqnAndMethodName,
          outdatingMethodGroup.TypeId, outdatingMethodGroup.NameId);
        targetModule.MethodGroupsByName.Add(
          outdatingMethodGroup.TypeFqnAndMethodName, targetMethodGroup);
      }

      return targetMethodGroup;
    }
  }
}
