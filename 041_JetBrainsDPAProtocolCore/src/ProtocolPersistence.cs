/*
 * Copies profiler model entities into the protocol's RD maps, keyed by their own ids. Each entity
 * method except PersistString throws if the entity's id is Empty, then calls PersistEntity. The
 * converter it passes there persists the entity's children first, such as strings, methods,
 * modules, documents, frames, sequence points and sessions, so a parent's DAL record refers only
 * to ids already in a map, or to Empty for a missing frame or sequence point. Sessions go to the
 * processing scope's map and everything else goes to the solution's maps. PersistIssue sits on top
 * and returns an IssueInfo without adding the issue itself to any map.
 */
using System;
using System.Linq;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using SequencePoint = DPA.Core.Model.SequencePoint;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core
{
  [UsedImplicitly]
  public class ProtocolPersistence
  {
    /// <summary>
    /// This holds the maps for strings, method name parts, methods, modules, documents, stack
    /// traces, stack frames and sequence points.
    /// </summary>
    private readonly DpaProtocolSolution myDpaProtocolSolution;
    /// <summary>
    /// Only its SessionInfos map is used, by PersistSessionInfo.
    /// </summary>
    private readonly DpaProtocolProcessingScope myDpaProtocolProcessingScope;
    /// <summary>
    /// This supplies string ids, which PersistString gets before it mirrors the text into the
    /// Strings map.
    /// </summary>
    private readonly IStringStorage myStringStorage;

    public ProtocolPersistence(DpaProtocolSolution dpaProtocolSolution,
      DpaProtocolProcessingScope dpaProtocolProcessingScope, IStringStorage stringStorage,
      [NotNull] ITaskScheduler bindDataScheduler, Lifetime lifetime)
    {
      myDpaProtocolSolution = dpaProtocolSolution;
      myDpaProtocolProcessingScope = dpaProtocolProcessingScope;
      myStringStorage = stringStorage;
    }

    /// <summary>
    /// The id comes from string storage, and the text is then added to the Strings map unchanged.
    /// If the map already has that id, nothing is added and the same id is returned.
    /// </summary>
    public StringId PersistString(string s)
    {
      var id = myStringStorage.PersistString(s).Id;
      return PersistEntity(myDpaProtocolSolution.Strings, id, s, IdentityFunc<string>.Instance);
    }

    /// <summary>
    /// The converted entity is added only when the id is new, and the id is returned either way.
    /// Because convertToDal runs before map.Add, children it persists reach their maps before the
    /// parent. A known id skips conversion and all of its recursive work.
    /// </summary>
    private static TId PersistEntity<TDal, TModel, TId>(
      RdMap<TId, TDal> map,
      TId id,
      TModel model,
      Func<TModel, TDal> convertToDal)
    {
      if (map.ContainsKey(id))
        return id;

      var dalEntity = convertToDal(model);
      map.Add(id, dalEntity);
      return id;
    }

    public IssueInfo<TDalIssuePayload, TDalOccurrencePayload> PersistIssue<TIssuePayload, TOccurrencePayload,
      TDalIssuePayload, TDalOccurrencePayload>(
      Issue<TIssuePayload, TOccurrencePayload> issue,
      Func<TOccurrencePayload, TDalOccurrencePayload> occurrencePayloadPersister,
      Func<TIssuePayload, TDalIssuePayload> issuePayloadPersister)
      where TIssuePayload : IIssuePayload<TIssuePayload>
      where TOccurrencePayload : IOccurrencePayload
      where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload
    {
      // The check comes before any child is persisted, so a rejected issue leaves every map
      // untouched.
      if (issue.IssueId == IssueId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      var lastOccurrence = issue.LastConcreteOccurrence;
      var maxConcreteOccurrence = issue.MaxConcreteOccurrence;
      var lastConcreteOccurrenceOverThreshold = issue.LastConcreteOccurrenceOverThreshold;

      // The three concrete occurrences are converted separately. If two are the same occurrence,
      // its payload converter runs twice, and PersistSessionInfo finds the session already present
      // on the second call.
      var info = new IssueInfo<TDalIssuePayload, TDalOccurrencePayload>
      {
        IssueId = issue.IssueId,
        IssueType = issue.Type,
        DalIssue = new DalIssue(LastOccurrenceId: lastOccurrence.Id, MaxOccurrenceId: maxConcreteOccurrence.Id, LastOccurrenceOverThresholdId: lastConcreteOccurrenceOverThreshold.Id,
          StackTraceId: PersistStackTrace(issue.StackTrace), Type: default),
        LastDalOccurrence = new DalOccurrence<TDalOccurrencePayload>(
          PersistSessionInfo(lastOccurrence.SessionInfo),
          occurrencePayloadPersister(lastOccurrence.Payload)),
        MaxPayloadDalOccurrence = new DalOccurrence<TDalOccurrencePayload>(
          PersistSessionInfo(maxConcreteOccurrence.SessionInfo),
          occurrencePayloadPersister(maxConcreteOccurrence.Payload)),
        LastDalOccurrenceOverThreshold = new DalOccurrence<TDalOccurrencePayload>(
          PersistSessionInfo(lastConcreteOccurrenceOverThreshold.SessionInfo),
          occurrencePayloadPersister(lastConcreteOccurrenceOverThreshold.Payload)),
        AllocationDalIssuePayload = issuePayloadPersister(issue.ConcretePayload)
      };
      return info;
    }


    /// <summary>
    /// All three name parts become string ids before DalMethodNameParts is built.
    /// </summary>
    public MethodNamePartsId PersistMethodNameParts(MethodNameParts modelMethodNameParts)
    {
      if (modelMethodNameParts.Id == MethodNamePartsId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.MethodNameParts, modelMethodNameParts.Id,
        modelMethodNameParts, model =>
          new DalMethodNameParts(
            PersistString(model.NamespaceAndType),
            PersistString(model.Name),
            PersistString(model.EtwSignature)));
    }

    /// <summary>
    /// AsyncDeclarationMethod is optional. When it is null it maps to MethodId.Empty, and otherwise
    /// it is persisted through this same method before the outer method is added.
    /// </summary>
    public MethodId PersistMethod(Method modelMethod)
    {
      if (modelMethod.Id == MethodId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.Methods, modelMethod.Id, modelMethod,
        model => new DalMethod(PersistMethodNameParts(model.NameParts),
          model.AsyncDeclarationMethod == null ? MethodId.Empty : PersistMethod(model.AsyncDeclarationMethod),
          PersistModule(model.Module)));
    }

    private ModuleId PersistModule(Module modelModule)
    {
      if (modelModule.Id == ModuleId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.Modules, modelModule.Id, modelModule,
        model => new DalModule(PersistString(model.Name)));
    }

    /// <summary>
    /// Only the URL goes through string storage, while the checksum algorithm id and checksum are
    /// stored as given.
    /// </summary>
    public DocumentId PersistDocument(Document modelDocument)
    {
      if (modelDocument.Id == DocumentId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.Documents, modelDocument.Id, modelDocument,
        model => new DalDocument(PersistString(model.Url), model.ChecksumAlgorithmId, model.Checksum));
    }

    /// <summary>
    /// Select converts the frames in order, so the id array in DalStackTrace lines up with the
    /// model's StackFrames.
    /// </summary>
    private StackTraceId PersistStackTrace(StackTrace modelStacktrace)
    {
      if (modelStacktrace.Id == StackTraceId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.StackTraces, modelStacktrace.Id,
        modelStacktrace, h => new DalStackTrace(h.StackFrames.Select(PersistStackframe).ToArray()));
    }

    /// <summary>
    /// A null frame becomes StackFrameId.Empty instead of throwing, so the stack trace array keeps
    /// its length and holds Empty at that slot.
    /// </summary>
    private StackFrameId PersistStackframe(StackFrame modelStackframe)
    {
      if (modelStackframe == null)
        return StackFrameId.Empty;
      
      if (modelStackframe.Id == StackFrameId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.StackFrames, modelStackframe.Id, modelStackframe,
        h => new DalStackFrame(PersistMethod(h.Method), PersistSequencePoint(h.SequencePoint), h.IlOffset));
    }

    /// <summary>
    /// A missing sequence point also maps to Empty. Document positions are copied as they are, and
    /// only the document goes through PersistDocument.
    /// </summary>
    private SequencePointId PersistSequencePoint(SequencePoint modelSequencePoint)
    {
      if (modelSequencePoint == null)
        return SequencePointId.Empty;
      
      if (modelSequencePoint.Id == SequencePointId.Empty)        
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolSolution.SequencePoints, modelSequencePoint.Id, modelSequencePoint,
        h => new DalSequencePoint(h.DocumentPositions, PersistDocument(h.Document)));
    }

    /// <summary>
    /// Name and path become string ids, and the start timestamp is copied unchanged into the
    /// scope's SessionInfos map.
    /// </summary>
    public SessionId PersistSessionInfo(SessionInfo sessionInfo)
    {
      if (sessionInfo.Id == SessionId.Empty)
        throw new ApplicationException("Trying to convert not persisted entity");

      return PersistEntity(myDpaProtocolProcessingScope.SessionInfos, sessionInfo.Id, sessionInfo,
        h => new DalSessionInfo(PersistString(h.Name), PersistString(h.Path), h.StartTimestampUtc));
    }
  }
}
