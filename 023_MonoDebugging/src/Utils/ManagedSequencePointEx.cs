using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Utils
{
  public static class ManagedSequencePointEx
  {
    /// <summary>The end line, or the start line where the symbols give none (0) or the hidden line.</summary>
    public static int EndLineOrStartLineIfInvalid(this IManagedSequencePoint point) =>
      point.EndLine > 0 && point.EndLine != 0xFEEFEE ? point.EndLine : point.StartLine;

    /// <summary>The end column, or the end of the line where the symbols give none.</summary>
    public static int EndColumnOrMaxValue(this IManagedSequencePoint point) => point.EndColumn > 0 ? point.EndColumn : int.MaxValue;
  }
}
