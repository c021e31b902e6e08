// Stands in for the host platform's outcome of patching a process start: the patched start or an error.
using System;

namespace JetBrains.Application.Processes;

public sealed class ProcessStartInfoPatchResult
{
  private ProcessStartInfoPatchResult(JetProcessStartInfo? patched, string? error)
  {
    Patched = patched;
    Error = error;
  }

  public static ProcessStartInfoPatchResult Success(JetProcessStartInfo patched) => new(patched, null);

  public static ProcessStartInfoPatchResult Failure(string error) => new(null, error);

  public JetProcessStartInfo? Patched { get; }

  public string? Error { get; }

  public JetProcessStartInfo GetPatchedInfoOrThrow() => Patched ?? throw new InvalidOperationException(Error);
}
