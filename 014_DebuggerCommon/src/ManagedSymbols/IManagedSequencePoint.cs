namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A source span of a document mapped to the IL offset where its code starts.
  /// </summary>
  public interface IManagedSequencePoint
  {
    int StartLine { get; }
    int EndLine { get; }
    int StartColumn { get; }
    int EndColumn { get; }
    int Offset { get; }
    bool IsHidden { get; }
    IManagedSymbolDocument Document { get; }
  }
}
