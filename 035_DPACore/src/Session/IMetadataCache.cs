/*
 * Persists and looks up methods and sequence points. The Persist methods take metadata and session
 * context and return the stored object, and the Get methods read them back by their typed id.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using SequencePoint = DPA.Core.Model.SequencePoint;

namespace DPA.Core.Session
{
  public interface IMetadataCache
  {
    /// <summary>
    /// Takes the index of the metadata method alongside the method itself and the session metadata.
    /// </summary>
    Method PersistMethod(int metadataMethodIndex, MetadataMethod metadataMethod, ISessionMetadata sessionMetadata);
    Method GetMethod(MethodId id);
    /// <summary>
    /// The alias makes SequencePoint mean the model type in this file.
    /// </summary>
    SequencePoint PersistSequencePoint(MetadataMethod metadataMethod, JoinedSequencePoint sequencePoint, ISessionMetadata sessionMetadata);
    SequencePoint GetSequencePoint(SequencePointId id);
  }
}
