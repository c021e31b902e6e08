using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The active exception of a stopped thread, with the options its members are fetched with.
  /// </summary>
  public class ExceptionInfo
  {
    public ExceptionInfo([NotNull] IValueReference exception, [NotNull] IValueFetchOptions options, [NotNull] ILogger logger)
    {
      Exception = exception;
      Options = options;
    }

    [NotNull] public IValueReference Exception { get; }
    [NotNull] public IValueFetchOptions Options { get; }
  }
}
