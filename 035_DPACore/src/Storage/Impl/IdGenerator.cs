/*
 * Hands out increasing long ids, with a separate counter for each id kind, and keeps each
 * counter's last value in one persistent map under the kind's name. A counter saves only at
 * startup, every 1000 ids and when its lifetime ends, so ids issued since the last save are not on
 * disk. On restart each counter skips at least one full block of 1000 past the stored value before
 * issuing again. The Next methods wrap the raw number in the matching typed id.
 */
using System;
using DPA.Core.Model.Id;
using JetBrains.Lifetimes;
using JetBrains.Util.PersistentMap;
using JetBrains.Application.PersistentMap;
using JetBrains.Annotations;

namespace DPA.Core.Storage.Impl
{
  [UsedImplicitly]
  public class IdGenerator : IIdGenerator
  {
    public IdGenerator([NotNull] IStorageScope storageScope, Lifetime lifetime)
    {
      if (storageScope == null) throw new ArgumentNullException(nameof(storageScope));
      // All counters share this one map of string keys to long values, each counter under its own
      // key.
      var storedLastId = storageScope.GetMap<string, long>("IdGenerator", UnsafeMarshallers.UnicodeStringMarshaller, UnsafeMarshallers.LongMarshaller, verifyTypes: true);
      
      myLastStringId = new Id(lifetime, "StringId", storedLastId);
      myLastModuleId = new Id(lifetime, "ModuleId", storedLastId);
      myLastMethodId = new Id(lifetime, "MethodId", storedLastId);
      myLastDocumentId = new Id(lifetime, "DocumentId", storedLastId);
      myLastMethodNamePartsId = new Id(lifetime, "MethodNamePartsId", storedLastId);
      myLastSequencePointId = new Id(lifetime, "SequencePointId", storedLastId);
      myLastSessionId = new Id(lifetime, "SessionId", storedLastId);
      myLastStackFrameId = new Id(lifetime, "StackFrameId", storedLastId);
      myLastStackTraceId = new Id(lifetime, "StackTraceId", storedLastId);
      // The counter behind NextSuspicionId is saved under the key "OccurrenceId".
      myLastSuspicionId = new Id(lifetime, "OccurrenceId", storedLastId);
      myLastIssueId = new Id(lifetime, "IssueId", storedLastId);
      myLastModuleInstanceId = new Id(lifetime, "ModuleInstanceId", storedLastId);
      myLastMethodInstanceId = new Id(lifetime, "MethodInstanceId", storedLastId);
    }
    
    public StringId NextStringId() => new StringId(myLastStringId.GetNextId());
    
    public ModuleId NextModuleId() => new ModuleId(myLastModuleId.GetNextId());
    
    public MethodId NextMethodId() => new MethodId(myLastMethodId.GetNextId());
    
    public DocumentId NextDocumentId() => new DocumentId(myLastDocumentId.GetNextId());
    
    public MethodNamePartsId NextMethodNamePartsId() => new MethodNamePartsId(myLastMethodNamePartsId.GetNextId());
    
    public SequencePointId NextSequencePointId() => new SequencePointId(myLastSequencePointId.GetNextId());
    
    public SessionId NextSessionId() => new SessionId(myLastSessionId.GetNextId());
    
    public StackFrameId NextStackFrameId() => new StackFrameId(myLastStackFrameId.GetNextId());
    
    public StackTraceId NextStackTraceId() => new StackTraceId(myLastStackTraceId.GetNextId());
    
    public OccurrenceId NextSuspicionId() => new OccurrenceId(myLastSuspicionId.GetNextId());
    
    public IssueId NextIssueId() => new IssueId(myLastIssueId.GetNextId());
    
    public ModuleInstanceId NextModuleInstanceId() => new ModuleInstanceId(myLastModuleInstanceId.GetNextId());
    
    public MethodInstanceId NextMethodInstanceId() => new MethodInstanceId(myLastMethodInstanceId.GetNextId());

    
    private class Id
    {
      public Id(Lifetime lifetime, [NotNull] string name, [NotNull] IPersistentSortedMap<string, long> storage)
      {
        myName = name;
        myStorage = storage;
        // A kind with no stored entry starts from 0.
        var storedLastId = storage.TryGetValue(name, out var lastId) ? lastId : 0;
        // Rounds the stored value down to a multiple of 1000 and adds two blocks. A stored 5437
        // gives 7000, so the first id is 7001; an empty store gives 2000, so the first id is 2001.
        // Any id handed out before the last save was at most 999 above the saved value, so new ids
        // start beyond all of them.
        myValue = (storedLastId / WritePeriod + 2) * WritePeriod;
        
        // Saves the skipped-to value at once. If the process stops again before the first block
        // fills, for example after issuing 7001 to 7999, the next start reads 7000 and jumps to
        // 9000.
        Store();
        
        // Saves the exact current value when the lifetime ends.
        lifetime.OnTermination(Store);
      }
    
      public long GetNextId()
      {
        myValue++;
        // Saves whenever the value reaches a multiple of 1000, for example when 8000 is returned.
        if (myValue % WritePeriod == 0)
          Store();

        return myValue;
      }
      
      private void Store()
      {
        myStorage[myName] = myValue;
      }

      private const int WritePeriod = 1000;
      private readonly string myName;
      private readonly IPersistentSortedMap<string, long> myStorage;

      private long myValue;
    }
    
    private readonly Id myLastStringId;
    private readonly Id myLastModuleId;
    private readonly Id myLastMethodId;
    private readonly Id myLastDocumentId;
    private readonly Id myLastMethodNamePartsId;
    private readonly Id myLastSequencePointId;
    private readonly Id myLastSessionId;
    private readonly Id myLastStackFrameId;
    private readonly Id myLastStackTraceId;
    private readonly Id myLastSuspicionId;
    private readonly Id myLastIssueId;
    private readonly Id myLastModuleInstanceId;
    private readonly Id myLastMethodInstanceId;
  }
}
