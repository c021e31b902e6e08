namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// Where the code of a frame comes from.
  /// </summary>
  public enum StackFrameOrigin
  {
    Unknown,
    /// <summary>The user's own code, with symbols.</summary>
    UserCode,
    /// <summary>Code with symbols that is not the user's.</summary>
    Normal,
    /// <summary>Code without symbols.</summary>
    External,
    /// <summary>Code shown from decompiled sources.</summary>
    Decompiled,
  }
}
