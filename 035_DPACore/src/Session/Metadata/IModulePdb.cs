/*
 * Looks up a debug document by integer index, and the sequence points of a method by its metadata
 * token.
 */
using DPA.Core.Model.Session;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;

namespace DPA.Core.Session.Metadata
{
  public interface IModulePdb
  {
    DebugDocument GetDebugDocument(int index);
    SequencePoint[] GetSequencePoints(MetadataToken methodToken);
  }
}
