/*
 * Abstract base for sequence points whose position data comes from derived classes, with a shared
 * debug string format.
 */
namespace Debugger.Common.ManagedSymbols
{
  public abstract class ManagedSequencePoint : IManagedSequencePoint
  {
    public abstract int StartLine { get; }
    public abstract int EndLine { get; }
    public abstract int StartColumn { get; }
    public abstract int EndColumn { get; }
    public abstract int Offset { get; }
    public abstract bool IsHidden { get; }
    public abstract IManagedSymbolDocument Document { get; }

    public override string ToString()
    {
      // This reads Document.Url, so formatting needs Document to be set.
      return $"(OriginUrl = {Document.Url}, Offset = {Offset}, StartLine = {StartLine}, StartColumn = {StartColumn}, EndLine = {EndLine}, EndColumn = {EndColumn})";
    }
  }
}
