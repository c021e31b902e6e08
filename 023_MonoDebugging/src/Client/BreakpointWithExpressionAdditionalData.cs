using System.Collections.Generic;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Names a conditional or trace breakpoint's expressions may use for values of the code around it.
  /// </summary>
  public class BreakpointWithExpressionAdditionalData : IBreakpointAdditionalData
  {
    public BreakpointWithExpressionAdditionalData(IReadOnlyDictionary<string, string> nameAliases) => NameAliases = nameAliases;

    /// <summary>Each alias with the expression it stands for.</summary>
    public IReadOnlyDictionary<string, string> NameAliases { get; }
  }
}
