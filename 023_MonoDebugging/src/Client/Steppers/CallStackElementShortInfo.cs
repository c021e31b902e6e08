/*
 * Immutable summary of one managed call stack frame: the method's metadata token, the IL offset
 * inside it and an optional identifier. The smart step-into handler compares these to match
 * frames.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers
{
  public class CallStackElementShortInfo
  {
    public uint MetadataToken { get; }

    public uint IlOffset { get; }

    [CanBeNull]
    public string Identifier { get; }

    public CallStackElementShortInfo(
      uint metadataToken, uint ilOffset, [CanBeNull] string identifier)
    {
      MetadataToken = metadataToken;
      IlOffset = ilOffset;
      Identifier = identifier;
    }

    public override string ToString()
    {
      return $"Token: {MetadataToken}, Offset: {IlOffset}, Name: {Identifier}";
    }
  }
}
