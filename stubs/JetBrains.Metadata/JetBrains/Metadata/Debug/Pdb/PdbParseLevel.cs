// Stands in for the metadata reader's PDB parse depth.
namespace JetBrains.Metadata.Debug.Pdb
{
  public enum PdbParseLevel
  {
    COMPILE_METHOD_DEBUG_INFORMATION
  }
}
