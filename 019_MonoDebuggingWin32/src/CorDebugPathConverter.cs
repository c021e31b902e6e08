/*
 * Resolves symbol URLs to user file paths, but only for Razor files: it hands the URL's origin to
 * the session's composite Razor resolver. Every other URL yields null without touching the
 * session.
 */
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using Mono.Debugging.Autofac;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebugPathConverter : ISymbolToUserPathResolver
  {
    private readonly CorDebuggerSession mySession;

    public int Priority { get; } = 500;

    public ISignal<Unit> Changed { get; } = new Signal<Unit>();

    public CorDebugPathConverter(CorDebuggerSession session)
    {
      mySession = session;
    }

    public string TryResolve(ISymbolUrl url)
    {
      if (!RazorPathResolverUtil.IsRazorFile(url))
        return null;

      return mySession.RazorPathResolverManager.CompositeResolver.ResolveFileFullPath(url.OriginUrl);
    }
  }
}
