namespace Mono.Debugging.Win32.Enc
{
  /// <summary>Where an active statement of an edited method lands in its new version, and whether it is a leaf (the frame on top).</summary>
  public readonly struct RemappingData
  {
    public RemappingData(int newIlOffset, bool isLeaf)
    {
      NewIlOffset = newIlOffset;
      IsLeaf = isLeaf;
    }

    public int NewIlOffset { get; }

    public bool IsLeaf { get; }
  }
}
