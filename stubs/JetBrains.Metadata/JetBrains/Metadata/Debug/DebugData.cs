// Stands in for the metadata reader's debug data of a PDB: its documents and methods.
namespace JetBrains.Metadata.Debug
{
  public class DebugData
  {
    public DebugData(DebugDocument[] documents, DebugMethod[] methods)
    {
      Documents = documents;
      Methods = methods;
    }

    public DebugDocument[] Documents { get; }
    public DebugMethod[] Methods { get; }
  }
}
