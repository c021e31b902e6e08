// Stands in for the diagnostics library's Trace-level interpolated-string handler; the parts only import it, and their messages go through LogEx's plain-string Trace.
namespace JetBrains.Diagnostics.StringInterpolation
{
  public readonly struct JetLogTraceInterpolatedStringHandler
  {
  }
}
