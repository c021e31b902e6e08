// Stands in for the metadata reader's PDB method: its token and sequence points.
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Debug
{
  public class DebugMethod
  {
    public DebugMethod(MetadataToken token, DebugSequencePoint[] sequencePoints)
    {
      Token = token;
      SequencePoints = sequencePoints;
    }

    public MetadataToken Token { get; }
    public DebugSequencePoint[] SequencePoints { get; }
  }
}
