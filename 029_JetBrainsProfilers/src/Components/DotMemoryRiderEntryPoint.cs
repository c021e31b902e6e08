/*
 * Starts the dotMemory components inside a Rider-hosted external process when the shell container
 * creates this component. The constructor reads command-line options into InternalSettings and
 * registers a clipboard data rule. It then builds a RiderGlobalScope over the platform container
 * and works out the hosting IDE from an environment variable. Finally it launches the offscreen
 * Avalonia application and runs the scope's active services. One local callback that requests a
 * successful shutdown is handed to the launcher and is also used when launching fails.
 */
using System;
using BeatyBit.Armature;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Environment;
using JetBrains.Application.Environment.Helpers;
using JetBrains.Application.Environment.RunsProducts;
using JetBrains.Application.Hosting;
using JetBrains.Application.JetBrainsShared;
using JetBrains.Application.License2;
using JetBrains.Application.License2.ConsentOptions;
using JetBrains.Application.License2.LicenseServerSupport.JBAccount;
using JetBrains.Application.License2.UIInteractive;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DotMemory.Rider.GUI;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.dotMemory.Avalonia.GUI.Common.Components;
using JetBrains.dotMemory.Avalonia.GUI.Common.Services;
using JetBrains.dotMemory.Core;
using JetBrains.dotMemory.Model.Interface;
using JetBrains.dotMemory.Presentation.Common;
using JetBrains.dotMemory.Presentation.Standalone;
using JetBrains.dotMemory.Presentation.Standalone.Actions;
using JetBrains.dotMemory.Presentation.Standalone.Notifications;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Gui;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.Notifications;
using JetBrains.UI.Avalonia.Icons.ThemedIconManager;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.UI.Feedback;
using JetBrains.Util;
using JetBrains.Util.CommandLineMapper;
using static JetBrains.Util.CommandLineMapper.CLI;
using JetBrains.Util.CommandLineMapper.Impl;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Components;

[ShellComponent(Instantiation.DemandAnyThreadSafe)]
public sealed class DotMemoryRiderEntryPoint
{
  private const string DmRiderHostProcessEnvVar = "DM_HOST_PROCESS";
  private const string PROFILERS_LOG_PATH_ENV_VAR = "PROFILERS_LOG_PATH";
  private const string DebugId = "DotMemoryRiderEntryPoint";

  private static void InitLogger(string path)
  {
    LogManager.Instance.SetConfig(new XmlLogConfigModel());
    FileSystemPath logFile = FileSystemPath.TryParse(path);
    if (logFile.IsEmpty)
      return;
    LogManager.Instance.AddOmnipresentLogger(Lifetime.Eternal, (ILogEventListener) new FileLogEventListener(logFile));
  }

  public DotMemoryRiderEntryPoint(
    Lifetime lifetime,
    ExternalProcessArguments processArguments,
    ExternalProcessAvaloniaArguments processAvaloniaArguments,
    [NotNull] ILogger logger,
    [NotNull] IComponentContainer platformComponentContainer,
    [NotNull] DataContexts contexts,
    [NotNull] ApplicationShutdownRequests shutdowner,
    [NotNull] ThemedIconManager.AvaloniaThemedIconManagerComponent themedIconManagerComponent,
    [NotNull] IProductCommandLine commandLine,
    [NotNull] ProductConfigurations productConfigurations)
  {
    // The icon manager component is not used otherwise; this call only keeps a reference to the
    // injected parameter.
    GC.KeepAlive((object) themedIconManagerComponent);
    logger.Info("Launch Rider DotMemory components");
    // Command-line handling runs first, so InternalSettings.Current is set before the scope and
    // launcher are built.
    DotMemoryRiderEntryPoint.HandleCommandLine((JetBrains.Util.CommandLineMapper.ICommandLine) commandLine);
    // The clipboard rule lives as long as this component's lifetime and exposes an Avalonia
    // clipboard under DmDataConstants.Clipboard.
    contexts.RegisterDataRule(lifetime, (IDataRule) new DataRule<IDmClipboard>("DotMemoryClipboard", DmDataConstants.Clipboard, (IDmClipboard) new DotMemoryAvaloniaClipboard()));
    // The global scope gets a nested lifetime of its own, so it ends no later than the component's
    // lifetime. Shutdown requests from the scope go through DotMemoryShutdown to the shared
    // shutdowner.
    RiderGlobalScope riderGlobalScope = new RiderGlobalScope(Lifetime.Define(lifetime, "DotMemoryRiderEntryPoint.Global").Lifetime, platformComponentContainer, (IStandaloneDotMemory) new DotMemoryShutdown(shutdowner), (IGuiScope) new DotMemoryRiderGuiScope());
    string environmentVariable = Environment.GetEnvironmentVariable("EXTERNAL_APP_PROCESS_HOST");
    HostProcess hostProcess;
    // Matching ignores case, so "rider" gives Rider, while a missing variable (null) or any other
    // value gives Unknown.
    if (string.Equals(environmentVariable, "Rider", StringComparison.OrdinalIgnoreCase))
      hostProcess = HostProcess.Rider;
    else if (string.Equals(environmentVariable, "VisualStudio", StringComparison.OrdinalIgnoreCase))
      hostProcess = HostProcess.VisualStudio;
    else
      hostProcess = HostProcess.Unknown;
    IThemeLoader themeLoader = platformComponentContainer.GetComponent<IThemeLoader>();
    IThreading threading = platformComponentContainer.GetComponent<IThreading>();
    IIconHost iconHost = platformComponentContainer.GetComponent<IIconHost>();

    // Asks the application to shut down with Success status; the launcher receives this as an
    // Action, and the catch block calls it directly.
    void Dc() => shutdowner.ShutdownRequested(ApplicationShutdownRequests.ShutdownErrorStatus.Success);

    try
    {
      ((OffscreenApplicationLauncher<DotMemoryBackendModel, DotMemoryRiderModel>) new DotMemoryAppLauncher(lifetime, riderGlobalScope, themeLoader, processArguments, processAvaloniaArguments, threading, new Action(Dc), iconHost, hostProcess, productConfigurations.IsInternalMode())).Launch();
      // Runs only after Launch returns without throwing.
      riderGlobalScope.RunActiveServices();
    }
    catch
    {
      // Any exception from Launch or RunActiveServices is swallowed here and turned into a Success
      // shutdown request, so the constructor itself does not throw.
      Dc();
    }
  }

  private static void HandleCommandLine(JetBrains.Util.CommandLineMapper.ICommandLine commandLine)
  {
    try
    {
      CommandLineAdapter parser = new CommandLineAdapter(commandLine);
      // Excess arguments are ignored and help text is not validated, so unknown options from the
      // host do not stop mapping.
      DotMemoryCommandLineOptions lineOptions = Mapper.Custom<DotMemoryCommandLineOptions>((IOptionMarkers) parser, x => x.IgnoreExcessiveArguments().DisableHelpTextValidation()).Map((ICommandLineParser) parser);
      // With no mapped options, InternalSettings.Current keeps its previous value.
      if (lineOptions == null)
        return;
      InternalSettings.Current = lineOptions.Internal;
    }
    catch (Exception ex)
    {
      // Parsing errors are logged and not rethrown, so a bad command line still lets the entry
      // point continue.
      Logger.LogException("Command line parsing error.", ex);
    }
  }
}
