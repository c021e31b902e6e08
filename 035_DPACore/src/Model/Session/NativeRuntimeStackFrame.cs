namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A sampled frame before IL mapping: the method by its index in the session's method table and the
  /// native offset into its code (-1 when unknown).
  /// </summary>
  public readonly record struct NativeRuntimeStackFrame(int ManagedMethodIndex, int NativeOffset);
}
