namespace DPA.Core.Util
{
  /// <summary>
  /// Hashes that stay the same across runs, so stored hashes match the ones computed later.
  /// </summary>
  public static class HashEx
  {
    public static int AddHash(this int hash, int value)
    {
      unchecked
      {
        return hash * 397 ^ value;
      }
    }

    /// <summary>
    /// FNV-1a over the string's characters; null hashes to 0.
    /// </summary>
    public static int ComputeStringHash(string value)
    {
      if (value == null) return 0;
      unchecked
      {
        var hash = (int) 2166136261;
        foreach (var c in value)
          hash = (hash ^ c) * 16777619;
        return hash;
      }
    }
  }
}
