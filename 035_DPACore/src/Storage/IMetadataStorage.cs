/*
 * Groups five entity storages, for modules, methods, documents, method name parts and sequence
 * points, each keyed by its own id type, plus statistics logging.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Impl.Util;

namespace DPA.Core.Storage
{
  public interface IMetadataStorage
  {
    IEntityStorage<ModuleId, DalModule> Modules { get; }
    IEntityStorage<MethodId, DalMethod> Methods { get; }
    
    IEntityStorage<DocumentId, DalDocument> Documents { get; }
    IEntityStorage<MethodNamePartsId, DalMethodNameParts> MethodNameParts { get; }
    
    IEntityStorage<SequencePointId, DalSequencePoint> SequencePoints { get; }
    
    void LogStatistics();
  }
}
