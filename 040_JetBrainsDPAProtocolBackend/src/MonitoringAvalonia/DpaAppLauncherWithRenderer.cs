/*
 * Passes the host services, the process and Avalonia arguments and the protocol root builder to
 * the offscreen application base, along with whether the command line defines the Internal key and
 * a callback that requests shutdown with an unspecified error status. Its one main view is a tool
 * window titled Monitoring, built from the injected view model.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Hosting;
using JetBrains.Application.Threading;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Startup;
using JetBrains.DPA.Monitoring.Avalonia.View;
using JetBrains.DPA.Monitoring.Avalonia.ViewModel;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.DPA.Monitoring.Avalonia
{
  /// <summary>
  /// Launcher of the backend process when the IDE renders its windows: the monitoring tool window is its main view.
  /// </summary>
  public sealed class DpaAppLauncherWithRenderer : OffscreenApplicationLauncherWithRenderer<DpaBackendModel, DpaRiderModel>
  {
    private readonly MonitoringVm myMonitoringVm;

    public DpaAppLauncherWithRenderer(
      Lifetime lifetime,
      ProtocolRootBuilder rootBuilder,
      ApplicationShutdownRequests requests,
      IThemeLoader themeLoader,
      IThreading threading,
      [NotNull] ExternalProcessArguments processArgs,
      [NotNull] ExternalProcessAvaloniaArguments avaloniaArgs,
      [NotNull] ICommandLine commandLine,
      MonitoringVm monitoringVm)
      : base(lifetime, themeLoader, threading,
        () => requests.ShutdownRequested(ApplicationShutdownRequests.ShutdownErrorStatus.Unspecified),
        processArgs, avaloniaArgs, commandLine.IsKeyDefined("Internal"), rootBuilder)
    {
      myMonitoringVm = monitoringVm;
    }

    protected override IEnumerable<MainToolWindowControl> CreateMainViews(Lifetime lifetime)
    {
      // The one view model is both the window's data context and the view's source, and the view's
      // subscription and timer end with the lifetime passed here.
      yield return new MainToolWindowControl("Monitoring", null, lifetime) { DataContext = myMonitoringVm, Content = new MonitoringView(myMonitoringVm, lifetime) };
    }
  }
}
