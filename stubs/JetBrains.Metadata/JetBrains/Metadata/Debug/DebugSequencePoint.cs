// Stands in for the metadata reader's sequence point of a PDB method: IL offset, document and lines.
namespace JetBrains.Metadata.Debug
{
  public class DebugSequencePoint
  {
    public int DocumentIndex { get; set; }
    public int IlOffset { get; set; }
    public bool IsHidden { get; set; }
    public int StartLine { get; set; }
    public int StartColumn { get; set; }
    public int EndLine { get; set; }
    public int EndColumn { get; set; }
  }
}
