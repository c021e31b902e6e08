using System;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Engine state kept while break events are bound to modules (such as a cache of the loaded types), let go when disposed.
  /// </summary>
  public interface IModuleResolveContextCookie : IDisposable
  {
  }
}
