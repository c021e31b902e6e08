/*
 * Holds either success or a SymbolsLoadingFailureReason in a small readonly struct. Success() and
 * the parameterless constructor give success, and a failure reason converts implicitly into a
 * failed result.
 */
using System;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols
{
  public readonly struct SymbolsLoadingResult
  {
    public bool IsSuccess { get; }

    private readonly SymbolsLoadingFailureReason? myFailureReason;

    private SymbolsLoadingResult(SymbolsLoadingFailureReason failureReason)
    {
      IsSuccess = false;
      myFailureReason = failureReason;
    }

    public SymbolsLoadingResult()
    {
      myFailureReason = null;
      IsSuccess = true;
    }

    public SymbolsLoadingFailureReason GetFailureReason()
    {
      // Asking a successful result for its reason throws InvalidOperationException.
      if (IsSuccess)
        ThrowWrongResultType();

      return myFailureReason.Value;
    }

    private static void ThrowWrongResultType()
    {
      throw new InvalidOperationException("Attempt was made to acquire wrong result type");
    }

    public static SymbolsLoadingResult Success()
    {
      return new SymbolsLoadingResult();
    }

    public static implicit operator SymbolsLoadingResult(SymbolsLoadingFailureReason reason)
    {
      return new SymbolsLoadingResult(reason);
    }
  }
}
