// Stand-in for the platform's NTSTATUS value returned by ntdll calls.
using System;

namespace JetBrains.Interop.WinApi
{
  public readonly struct NtStatus
  {
    public NtStatus(int value) => Value = value;

    public int Value { get; }

    /// <summary>Negative values are errors.</summary>
    public void AssertSucceeded(string message)
    {
      if (Value < 0) throw new InvalidOperationException($"{message} 0x{Value:X8}");
    }
  }
}
