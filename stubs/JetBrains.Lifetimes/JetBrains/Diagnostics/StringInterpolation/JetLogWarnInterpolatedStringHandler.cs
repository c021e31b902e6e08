// Stands in for the diagnostics library's Warn-level interpolated-string handler; the parts only import it, and their messages go through LogEx's plain-string Warn.
namespace JetBrains.Diagnostics.StringInterpolation
{
  public readonly struct JetLogWarnInterpolatedStringHandler
  {
  }
}
