namespace Mono.Debugging.Client
{
  /// <summary>
  /// The session of an engine whose debuggee values are <typeparamref name="TValue"/>.
  /// </summary>
  public interface IDebuggerSessionInternal<TValue> : IDebuggerSessionInternal where TValue : class
  {
    IDebuggingHelper<TValue> DebuggingHelper { get; }
  }
}
