/*
 * Runs the LOH allocation suspicion matcher twice over one temp folder, each time with a new
 * storage stack and lifetime. The test checks that the second run reports the stored issue as
 * existing, with the same id, and tracks its last and largest occurrence across both runs. The
 * fake session resolves every method and module index to App.Reports.Read in App.dll, which is how
 * the stored stack frame gets its name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Processing.Impl.SuspicionMatcherService.Matchers;
using DPA.Core.Session;
using DPA.Core.Session.Impl.Inspections;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Dal.Issues;
using DPA.Core.Storage.Impl;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Tests
{
  public class IssueStorageTests : IDisposable
  {
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so each test gets its
    /// own folder.
    /// </summary>
    private readonly string myFolder = Path.Combine(Path.GetTempPath(), "dpa-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (Directory.Exists(myFolder)) Directory.Delete(myFolder, true);
    }

    // One run: the storage over the folder and the allocation matcher as the processing scope builds them.
    private List<(string, SessionIssue)> Run(params long[] allocatedBytes)
    {
      // The lifetime ends when Run returns, so the second run opens the folder afresh and sees
      // only what the first left there.
      using var definition = new LifetimeDefinition();
      var lifetime = definition.Lifetime;
      var scope = new DPA.Core.Storage.Impl.Storage(new Location(myFolder), lifetime);
      var ids = new IdGenerator(scope, lifetime);
      var strings = new StringStorage(scope, ids);
      // The suspicion cache reads metadata, suspicions and strings from the same storage scope and
      // id generator.
      var suspicionCache = new SuspicionCache(new MetadataCache(new MetadataStorage(scope, ids), strings), new SuspicionStorage(scope, ids), strings);
      const IssueType type = IssueType.AllocationLoh;
      var matcher = new SuspicionMatcher<AllocationIssuePayload, AllocationOccurrencePayload>(new AllocationIssuePersistenceHelper(
        suspicionCache, new IssueStorage(scope), new IssuePayloadStorage<AllocationDalIssuePayload>(scope, ids, type),
        new OccurrenceStorage<AllocationDalOccurrencePayload>(scope, ids, type), strings, type));
      var issues = new List<(string, SessionIssue)>();
      // The matcher reports an issue through OnNewIssue or OnExistingIssue; the tag records which
      // one.
      matcher.OnNewIssue.Advise(lifetime, issue => issues.Add(("new", issue)));
      matcher.OnExistingIssue.Advise(lifetime, issue => issues.Add(("existing", issue)));
      // Every suspicion has the same one-frame stack and payload type, so all of them describe one
      // issue; only the allocated bytes differ.
      foreach (var bytes in allocatedBytes)
        matcher.HandleSuspicion(new Suspicion<AllocationIssuePayload, AllocationOccurrencePayload>(type,
          new RuntimeStackTrace(new[] { new RuntimeStackFrame(0, null, 4) }), new AllocationIssuePayload("System.Byte[]"),
          new AllocationOccurrencePayload(bytes)), new Session());
      return issues;
    }

    [Fact]
    public void SecondRunOverTheSameFolderFindsTheStoredIssueAgainWithItsLargestOccurrence()
    {
      var first = Run(100);
      // Trace: run 1 stores 100 as new; in run 2, 50 is existing with last 50 and max still 100,
      // then 300 is existing with last and max both 300.
      var second = Run(50, 300);

      Assert.Equal("new", first[0].Item1);
      var issueId = first[0].Item2.IssueId;
      Assert.Equal(new[] { ("existing", issueId, 50L, 100L), ("existing", issueId, 300L, 300L) },
        second.ConvertAll(i => (i.Item1, i.Item2.IssueId, i.Item2.LastOccurrence.Metric, i.Item2.MaxOccurrence.Metric)).ToArray());
      // The frame's name is namespace "App.Reports" joined with method "Read" from the fake method
      // metadata.
      Assert.Equal("App.Reports.Read", second[1].Item2.StackTrace.StackFrames[0].Method.NameParts.Fqn);
    }

    private class Location : IStorageLocation
    {
      public Location(string path) => Directory = FileSystemPath.Parse(path);
      public FileSystemPath Directory { get; }
    }

    // A session whose method 0 is App.Reports.Read in module 0, App.dll.
    private class Session : ISession
    {
      public ISessionModules Modules { get; } = new SessionModules();
      public JetBrains.Collections.Viewable.ISignal<Suspicion> OnSuspicion => throw new NotSupportedException();
      /// <summary>
      /// Each access builds new metadata over the same modules object.
      /// </summary>
      public ISessionMetadata Metadata => new SessionMetadata(Modules, new SessionMethods());
      public event Action EvSessionFinished { add { } remove { } }
      public SessionId Id => new SessionId(1);
      public SessionInfo Info { get; } = new SessionInfo("/app/App", DateTime.UtcNow);
    }

    private class SessionModules : ISessionModules
    {
      /// <summary>
      /// Every index maps to a CLR module at /app/App.dll.
      /// </summary>
      public MetadataModule GetMetadataModule(int managedModuleIndex) =>
        new MetadataModule(FileSystemPath.Parse("/app/App.dll"), FileSystemPath.Empty, null, new Dictionary<MetadataToken, int>(), EngineType.Clr);
      /// <summary>
      /// Nothing counts as persisted and SetPersistedModule discards its input, so the module comes
      /// from metadata each time.
      /// </summary>
      public bool TryGetPersistedModule(int managedModuleIndex, out Module module) => (module = null) != null;
      public void SetPersistedModule(int managedModuleIndex, Module module) { }
      public ChunkList<MetadataModule> MetadataModules => throw new NotSupportedException();
      public bool TryGetMetadataModule(Guid managedModuleMvid, out MetadataModule metadataModule) => throw new NotSupportedException();
      public bool IsModulePersisted(int managedModuleIndex) => throw new NotSupportedException();
      public bool TryGetModuleMvid(Module module, out Guid mvid) => throw new NotSupportedException();
      public JetBrains.Collections.Viewable.ISignal<MetadataModule> OnMetadataModuleLoad => throw new NotSupportedException();
      public void ReadModules() => throw new NotSupportedException();
    }

    private class SessionMethods : ISessionMethods
    {
      /// <summary>
      /// Every index maps to a method named Read in App.Reports with signature "void ()".
      /// </summary>
      public MetadataMethod GetMetadataMethod(int managedMethodIndex) =>
        new MetadataMethod(new MethodLoad(managedMethodIndex, 0, 0x06000001, 0x100, 0x1000, "App.Reports", "Read", "void ()", 0));
      /// <summary>
      /// Methods are never persisted, so each lookup goes through GetMetadataMethod.
      /// </summary>
      public bool TryGetPersistedMethod(int managedMethodIndex, out Method method) => (method = null) != null;
      public void SetPersistedMethod(int managedMethodIndex, Method method) { }
      /// <summary>
      /// Sets -1 and returns false: no method has an async declaration.
      /// </summary>
      public bool TryGetAsyncMethodDeclaration(int managedMethodIndex, out int declarationManagedMethodIndex) => (declarationManagedMethodIndex = -1) >= 0;
      public bool TryGetILToNativeMap(int managedMethodIndex, out ILToNativeMap map) => throw new NotSupportedException();
      public bool TryGetSequencePoints(int managedMethodIndex, out SequencePoint[] sequencePoints) => throw new NotSupportedException();
      public bool TryGetMetadataMethod(Guid mvid, MetadataToken methodToken, out int managedMethodIndex) => throw new NotSupportedException();
      /// <summary>
      /// Resolution logging is ignored.
      /// </summary>
      public void LogStackFrameResolveInfo(int managedMethodIndex, int nativeOffset, int ilOffset, int? ilNextOffset, bool accurateNext, JoinedSequencePoint? joinedSequencePoint) { }
      public void SetAsyncMethodDeclaration(int managedMethodIndex, int declarationManagedMethodIndex) => throw new NotSupportedException();
      public bool IsMethodPersisted(int managedMethodIndex) => throw new NotSupportedException();
      public void SetMethodIlHash(int managedMethodIndex, MethodBodyHash hash) => throw new NotSupportedException();
      public bool TryGetMethodIlHash(Method method, out MethodBodyHash hash) => throw new NotSupportedException();
      public void ProcessMethodsUntilCallTreeNodeIndex(int callTreeNodeIndex) => throw new NotSupportedException();
    }
  }
}
