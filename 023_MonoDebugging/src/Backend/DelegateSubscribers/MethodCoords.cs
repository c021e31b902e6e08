using System.Linq;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Backend.DelegateSubscribers
{
  /// <summary>Where a method's code starts in its source: its first visible sequence point.</summary>
  public readonly record struct MethodCoords(int StartLine, int StartColumn)
  {
    public static MethodCoords Create(IManagedSymbolMethod method) =>
      method.SequencePoints.Where(point => !point.IsHidden).OrderBy(point => point.Offset)
        .Select(point => new MethodCoords(point.StartLine, point.StartColumn)).FirstOrDefault();
  }
}
