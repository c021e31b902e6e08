/*
 * Turns session metadata (modules, methods, name parts, PDB documents and sequence points) into
 * stored records and model objects, and reads them back by id. Each Persist method first persists
 * the strings a record refers to, then persists the record itself, and builds a model object only
 * when none is cached for the returned id. The Get methods check the same caches and fall back to
 * loading from IMetadataStorage and IStringStorage. Modules and methods are also remembered per
 * session metadata index through ISessionModules and ISessionMethods, so repeated persists for one
 * index return at once.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Diagnostics;
using SequencePoint = DPA.Core.Model.SequencePoint;
namespace DPA.Core.Session.Impl.Inspections
{
  [UsedImplicitly]
  public class MetadataCache : IMetadataCache
  {
    [NotNull]
    private readonly IMetadataStorage myMetadataStorage;
    [NotNull]
    private readonly IStringStorage myStringStorage;
    /// <summary>
    /// One cache per model kind, keyed by storage id; the Persist and Get paths both fill them, so
    /// one id yields one shared model instance from either path.
    /// </summary>
    private readonly ChunkHashMap<DocumentId,Document> myDocumentCache = new ChunkHashMap<DocumentId, Document>();
    private readonly ChunkHashMap<ModuleId,Module> myModuleCache = new ChunkHashMap<ModuleId, Module>();
    private readonly ChunkHashMap<MethodNamePartsId,MethodNameParts> myMethodNamePartsCache = new ChunkHashMap<MethodNamePartsId, MethodNameParts>();
    private readonly ChunkHashMap<MethodId,Method> myMethodCache = new ChunkHashMap<MethodId, Method>();
    private readonly ChunkHashMap<SequencePointId,SequencePoint> mySequencePointCache = new ChunkHashMap<SequencePointId, SequencePoint>();

    public MetadataCache([NotNull] IMetadataStorage metadataStorage, [NotNull] IStringStorage stringStorage)
    {
      myMetadataStorage = metadataStorage;
      myStringStorage = stringStorage ?? throw new ArgumentNullException("stringStorage");
    }

    /// <summary>
    /// Read-through lookup: a cached value is returned as is; otherwise load is called once and its
    /// result is cached before returning.
    /// </summary>
    private static TModel Get<TId, TModel>(TId id, ChunkHashMap<TId, TModel> map, Func<TId, TModel> load)
      where TModel : class
    {
      TModel result;
      if (map.TryGetValue(id, out result))
        return result;
      result = load(id);
      map.Add(id, result);
      return result;
    }

    private Document PersistDocument(DebugDocument debugDocument)
    {
      // The URL string must be persisted first because the document record stores only its
      // StringId.
      PersistedItem<StringId, string> persistedUrl = myStringStorage.PersistString(debugDocument.URL);
      var dalDocument = new DalDocument(persistedUrl.Id, debugDocument.ChecksumAlgorithmId, debugDocument.Checksum);
      DocumentId documentId = myMetadataStorage.Documents.Persist(dalDocument);
      Document result;
      // If a Document for the id storage returned is already cached, that instance is reused
      // instead of building a second one.
      if (myDocumentCache.TryGetValue(documentId, out result))
        return result;
      result = new Document(documentId, persistedUrl.Value, debugDocument.ChecksumAlgorithmId, debugDocument.Checksum);
      myDocumentCache.Add(result.Id, result);
      return result;
    }

    private Document GetDocument(DocumentId id)
    {
      return Get(id, myDocumentCache, LoadDocument);
    }

    private Document LoadDocument(DocumentId documentId)
    {
      DalDocument loaded = myMetadataStorage.Documents.Load(documentId);
      // The URL comes back as a StringId and is turned into text through the string storage.
      return new Document(documentId, myStringStorage.LoadString(loaded.Url), loaded.ChecksumAlgorithmId, loaded.Checksum);
    }

    private Module PersistModule(int metadataModuleIndex, ISessionMetadata sessionMetadata)
    {
      ISessionModules sessionModules = sessionMetadata.SessionModules;
      Module result;
      // The session-level check runs before any storage work, so a module index that was already
      // persisted costs one lookup.
      if (sessionModules.TryGetPersistedModule(metadataModuleIndex, out result))
        return result;
      MetadataModule metadataModule = sessionModules.GetMetadataModule(metadataModuleIndex);
      PersistedItem<StringId, string> persistedName = myStringStorage.PersistString(metadataModule.Path.Name);
      var dalModule = new DalModule(persistedName.Id);
      ModuleId moduleId = myMetadataStorage.Modules.Persist(dalModule);
      if (!myModuleCache.TryGetValue(moduleId, out result))
      {
        result = new Module(moduleId, persistedName.Value);
        myModuleCache.Add(result.Id, result);
      }
      // Records the result for this session index even when the Module came from myModuleCache, so
      // the early return above applies next time.
      sessionModules.SetPersistedModule(metadataModuleIndex, result);
      return result;
    }

    private Module GetModule(ModuleId id)
    {
      return Get(id, myModuleCache, LoadModule);
    }

    private Module LoadModule(ModuleId moduleId)
    {
      DalModule loaded = myMetadataStorage.Modules.Load(moduleId);
      return new Module(moduleId, myStringStorage.LoadString(loaded.NameId));
    }

    private MethodNameParts PersistMethodNameParts(MethodNameParts model)
    {
      // A non-empty Id means the parts already went through storage, so the model is returned
      // without writing anything.
      if (!model.Id.IsEmpty)
        return model;
      // persistedName holds NamespaceAndType and persistedType holds Name; the order passed to
      // DalMethodNameParts matches the order LoadMethodNameParts reads back: NamespaceAndType,
      // Name, Signature.
      PersistedItem<StringId, string> persistedName = myStringStorage.PersistString(model.NamespaceAndType);
      PersistedItem<StringId, string> persistedType = myStringStorage.PersistString(model.Name);
      PersistedItem<StringId, string> persistedEtwSignature = myStringStorage.PersistString(model.EtwSignature);
      var dalMethodNameParts = new DalMethodNameParts(persistedName.Id, persistedType.Id, persistedEtwSignature.Id);
      MethodNamePartsId methodNamePartsId = myMetadataStorage.MethodNameParts.Persist(dalMethodNameParts);
      MethodNameParts result;
      if (myMethodNamePartsCache.TryGetValue(methodNamePartsId, out result))
        return result;
      result = new MethodNameParts(methodNamePartsId, persistedName.Value, persistedType.Value, persistedEtwSignature.Value);
      myMethodNamePartsCache.Add(result.Id, result);
      return result;
    }

    private MethodNameParts GetMethodNameParts(MethodNamePartsId id)
    {
      return Get(id, myMethodNamePartsCache, LoadMethodNameParts);
    }

    private MethodNameParts LoadMethodNameParts(MethodNamePartsId methodNamePartsId)
    {
      DalMethodNameParts loaded = myMetadataStorage.MethodNameParts.Load(methodNamePartsId);
      return new MethodNameParts(methodNamePartsId, myStringStorage.LoadString(loaded.NamespaceAndType), myStringStorage.LoadString(loaded.Name), myStringStorage.LoadString(loaded.Signature));
    }

    public Method PersistMethod(int metadataMethodIndex, MetadataMethod metadataMethod, ISessionMetadata sessionMetadata)
    {
      ISessionMethods sessionMethods = sessionMetadata.SessionMethods;
      Method result;
      // Returns at once if this metadata index was persisted earlier in the session; this also
      // stops the async-declaration recursion below once a method has been stored.
      if (sessionMethods.TryGetPersistedMethod(metadataMethodIndex, out result))
        return result;
      // The module has to be stored before the method because the method record holds the module
      // id.
      Module module = PersistModule(metadataMethod.MetadataModuleIndex, sessionMetadata);
      Method asyncDeclarationMethod;
      int asyncDeclarationIndex;
      // If the method is tied to an async declaration method, that method is persisted first,
      // recursively, so its id can go into this record; otherwise no declaration is linked.
      asyncDeclarationMethod = sessionMethods.TryGetAsyncMethodDeclaration(metadataMethodIndex, out asyncDeclarationIndex) ? PersistMethod(asyncDeclarationIndex, sessionMethods.GetMetadataMethod(asyncDeclarationIndex), sessionMetadata) : null;
      MethodNameParts methodNameParts = PersistMethodNameParts(metadataMethod.MethodNameParts);
      // MethodId.Empty marks "no async declaration"; LoadMethod tests for the same value when
      // reading back.
      var dalMethod = new DalMethod(methodNameParts.Id, (asyncDeclarationMethod != null ? asyncDeclarationMethod.Id : MethodId.Empty), module.Id);
      MethodId methodId = myMetadataStorage.Methods.Persist(dalMethod);
      if (!myMethodCache.TryGetValue(methodId, out result))
      {
        result = new Method(methodId, module, methodNameParts, asyncDeclarationMethod);
        myMethodCache.Add(result.Id, result);
      }
      sessionMethods.SetPersistedMethod(metadataMethodIndex, result);
      return result;
    }

    public Method GetMethod(MethodId id)
    {
      return Get(id, myMethodCache, LoadMethod);
    }

    private Method LoadMethod(MethodId methodId)
    {
      DalMethod loaded = myMetadataStorage.Methods.Load(methodId);
      // The module and name parts go through the cached Get paths, while a non-empty async
      // declaration id is loaded recursively through LoadMethod.
      return new Method(methodId, GetModule(loaded.ModuleId), GetMethodNameParts(loaded.NamePartsId), loaded.AsyncDeclarationMethodId == MethodId.Empty ? null : LoadMethod(loaded.AsyncDeclarationMethodId));
    }

    public SequencePoint PersistSequencePoint(MetadataMethod metadataMethod, JoinedSequencePoint sp, ISessionMetadata sessionMetadata)
    {
      // The document is found through the module's PDB, using the sequence point's document index
      // within that PDB.
      MetadataModule metadataModule = sessionMetadata.SessionModules.GetMetadataModule(metadataMethod.MetadataModuleIndex);
      DebugDocument debugDocument = metadataModule.ModulePdb.GetDebugDocument(sp.DocumentIndex);
      // The document is persisted before the sequence point because the sequence point record
      // stores the document id.
      Document document = PersistDocument(debugDocument);
      var sequencePoint = new DalSequencePoint(sp.DocumentPositions, document.Id);
      SequencePointId sequencePointId = myMetadataStorage.SequencePoints.Persist(sequencePoint);
      SequencePoint result;
      if (mySequencePointCache.TryGetValue(sequencePointId, out result))
        return result;
      result = new SequencePoint(sequencePointId, sp.DocumentPositions, document);
      mySequencePointCache.Add(result.Id, result);
      return result;
    }

    public SequencePoint GetSequencePoint(SequencePointId id)
    {
      return Get(id, mySequencePointCache, LoadSequencePoint);
    }

    private SequencePoint LoadSequencePoint(SequencePointId sequencePointId)
    {
      DalSequencePoint loaded = myMetadataStorage.SequencePoints.Load(sequencePointId);
      // The document is resolved through GetDocument, so sequence points in the same file share
      // one Document object.
      return new SequencePoint(sequencePointId, loaded.DocumentPositions, GetDocument(loaded.DocumentId));
    }
  }
}
