/*
 * Groups five entity stores for the metadata that issues point to: modules, methods, documents,
 * method name parts and sequence points. Each store has its own named map in the storage scope and
 * draws ids from its own generator method, so ids of different kinds come from separate sequences.
 * Callers reach the stores through the properties, and LogStatistics reports their sizes.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.Storage.Impl
{
  [UsedImplicitly]
  public class MetadataStorage : IMetadataStorage
  {
    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<MetadataStorage>();

    public MetadataStorage([NotNull] IStorageScope storageScope, [NotNull] IIdGenerator idGenerator)
    {
      Modules = new EntityStorage<ModuleId, DalModule>(storageScope, "Modules", ModuleId.UnsafeMarshaller,
        DalMarshallers.Unmanaged<DalModule>(), idGenerator.NextModuleId);
      Methods = new EntityStorage<MethodId, DalMethod>(storageScope, "Methods", MethodId.UnsafeMarshaller,
        DalMarshallers.Unmanaged<DalMethod>(), idGenerator.NextMethodId);
      // DalDocument holds a byte array and DalSequencePoint holds an array of positions, so
      // neither is an unmanaged type; both use dedicated marshallers instead of the generic
      // unmanaged one.
      Documents = new EntityStorage<DocumentId, DalDocument>(storageScope, "Documents", DocumentId.UnsafeMarshaller,
        DalMarshallers.Document, idGenerator.NextDocumentId);
      MethodNameParts = new EntityStorage<MethodNamePartsId, DalMethodNameParts>(storageScope, "MethodNameParts",
        MethodNamePartsId.UnsafeMarshaller, DalMarshallers.Unmanaged<DalMethodNameParts>(), idGenerator.NextMethodNamePartsId);
      SequencePoints = new EntityStorage<SequencePointId, DalSequencePoint>(storageScope, "SequencePoints",
        SequencePointId.UnsafeMarshaller, DalMarshallers.SequencePoint, idGenerator.NextSequencePointId);
    }

    public IEntityStorage<ModuleId, DalModule> Modules { get; }
    public IEntityStorage<MethodId, DalMethod> Methods { get; }
    public IEntityStorage<DocumentId, DalDocument> Documents { get; }
    public IEntityStorage<MethodNamePartsId, DalMethodNameParts> MethodNameParts { get; }
    public IEntityStorage<SequencePointId, DalSequencePoint> SequencePoints { get; }

    /// <summary>
    /// MethodNameParts is not included in the logged counts.
    /// </summary>
    public void LogStatistics() => ourLogger.Info(
      $"Modules: {Modules.Count}, methods: {Methods.Count}, documents: {Documents.Count}, sequence points: {SequencePoints.Count}");
  }
}
