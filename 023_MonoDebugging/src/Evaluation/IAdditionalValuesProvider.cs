using System.Collections.Generic;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Added to shape of DI container just because NewGen engine should obtain these locals.
  /// </summary>
  public interface IAdditionalValuesProvider
  {
    /// <summary>
    /// Returns extra locals for the frame in addition to the ones the frame itself declares.
    /// </summary>
    IEnumerable<IValueEntity> GetAdditionalLocals(IStackFrame frame);
  }
}
