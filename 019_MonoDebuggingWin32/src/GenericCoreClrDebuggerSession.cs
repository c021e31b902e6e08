/*
 * A Core CLR debugger session whose only customization is locating the dbgshim library. That
 * library is taken from the machine's local .NET installation, after checking the caller's COM
 * apartment. The remaining constructor arguments are handed to the base Core CLR session.
 */
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Debugger.Common;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32 {
  /// <inheritdoc />
  /// <summary>
  ///   Implementation of <see cref="T:Mono.Debugging.Client.DebuggerSession" />
  ///   for Dotnet Core debugging
  /// </summary>
  [DebuggerSessionComponent(typeof(GenericCoreClrDebuggerType))]
  public class GenericCoreClrDebuggerSession : CoreClrDebuggerSession {
    public GenericCoreClrDebuggerSession(Lifetime lifetime, [NotNull] ILogger logger, DebuggerSessionOptions options,
                                  ITypeDebugInfoProvider typeDebugInfoProvider,
                                  IExpressionRangeProvider expressionRangeProvider,
                                  ISourceHashCheckerProvider hashCheckerProvider,
                                  IRazorFilePathResolverManager razorPathResolverManager,
                                  IStackWalkerFactory stackWalkerFactory)
      : base(lifetime, logger, options, expressionRangeProvider, hashCheckerProvider, razorPathResolverManager, stackWalkerFactory) { }

    protected override FileSystemPath GetDbgShimPath(int procId) {
      CorDebugUtil.AssertMTA();
      //let's hope dbgshim will be located near the dotnet executable, it is so in the real life
      var coreCLRDebugFiles = CoreClrDebugFiles.FromLocalInstallation();
      return coreCLRDebugFiles.DbgShimLibrary;
    }
  }
}
