namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// How integer values are written.
  /// </summary>
  public enum IntegerDisplayFormat
  {
    Decimal,
    Hexadecimal,
  }
}
