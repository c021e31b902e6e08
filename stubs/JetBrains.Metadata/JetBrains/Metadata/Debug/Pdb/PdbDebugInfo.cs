// Stand-in for the host metadata reader's CodeView record: the PDB an assembly was built with.
namespace JetBrains.Metadata.Debug.Pdb
{
  public sealed class PdbDebugInfo
  {
    public PdbDebugInfo(string pdbFile) => PdbFile = pdbFile;

    public string PdbFile { get; }
  }
}
