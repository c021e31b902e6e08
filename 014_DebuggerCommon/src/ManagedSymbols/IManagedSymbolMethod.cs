using System.Collections.Generic;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// The symbols of one method: its documents and sequence points, and for async methods the kickoff method and the
  /// await points.
  /// </summary>
  public interface IManagedSymbolMethod
  {
    uint Token { get; }
    IReadOnlyList<IManagedSymbolDocument> Documents { get; }
    IReadOnlyList<IManagedSequencePoint> SequencePoints { get; }
    uint? KickoffMethod { get; }
    AsyncMethodSteppingInformationData AsyncMethodSteppingInformation { get; }

    /// <summary>The scopes of a state machine's hoisted locals; null where the symbols have none.</summary>
    StateMachineHoistedLocalScopes StateMachineHoistedLocalScopes => null;
  }
}
