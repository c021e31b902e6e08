/*
 * Starts the offscreen backend application over the protocol, handing the base launcher a shutdown
 * callback, an internal-mode flag and the protocol root provider.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Environment;
using JetBrains.Application.Hosting;
using JetBrains.Application.Threading;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  public sealed class DpaAppLauncher : 
    OffscreenApplicationLauncher<DpaBackendModel, DpaRiderModel>
  {
    /// <summary>
    /// When the base launcher invokes the callback, it asks the application to shut down with an
    /// unspecified error status. Internal mode is on only if the command line defines the key
    /// Internal.
    /// </summary>
    public DpaAppLauncher(
      Lifetime lifetime,
      ProtocolRootBuilder rootBuilder,
      ApplicationShutdownRequests requests,
      IThreading threading,
      [NotNull] ExternalProcessArguments processArgs,
      [NotNull] ICommandLine commandLine)
      : base(lifetime, (System.Action) (() => requests.ShutdownRequested(ApplicationShutdownRequests.ShutdownErrorStatus.Unspecified)), threading, processArgs, commandLine.IsKeyDefined("Internal"), (IRootProvider<DpaBackendModel, DpaRiderModel>) rootBuilder)
    {
    }
  }
}
