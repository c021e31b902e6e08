/*
 * Lets a delegate role report whether symbol information exists for its method. It then fetches
 * that information as a nullable DelegateSourceInfo, using fetch options and a debugger session.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IDelegateMethodProvider {
    bool HasDelegateMethodSymbolsInfo([NotNull] IValueFetchOptions options, [NotNull] ILogger logger);
    DelegateSourceInfo? GetDelegateMethodSymbolsInfo([NotNull] IValueFetchOptions evaluationOptions, [NotNull] IDebuggerSession session);
  }
}
