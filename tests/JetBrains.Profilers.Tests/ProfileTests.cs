/*
 * Drives the memory profiler's home view model end to end. A launcher subclass wires a backend
 * model into a component scope, and the view model is then created from that same scope. A profile
 * request carries the path of an XML configuration file, and the open-workspace command
 * round-trips through a stub file dialog to the backend model. No UI loop runs in the test, so
 * queued dispatcher jobs are run by hand after each request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Avalonia.Threading;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Collections.Viewable;
using JetBrains.DotMemory.Ide.Rider.SolutionComponents;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Configuration;
using JetBrains.Profilers.Gui;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Tests;

public class ProfileTests
{
  /// <summary>
  /// Subclass only so the test can reach the launcher's protected backend-model setup. The base
  /// gets freshly built theme, argument and icon objects and a callback that does nothing.
  /// </summary>
  private sealed class Launcher(Lifetime lifetime, RiderGlobalScope scope)
    : DotMemoryAppLauncher(lifetime, scope, new ThemeLoader(), new ExternalProcessArguments(), new ExternalProcessAvaloniaArguments(),
      null, () => { }, new IconHost(), HostProcess.Rider, false)
  {
    public void Configure(DotMemoryBackendModel model, Lifetime lifetime) => ConfigureBackendModel(model, lifetime);
  }

  [Fact]
  public void ProfileReadsTheConfigurationFileAndOpensAWorkspaceBesideTheRunningProcesses()
  {
    using var lifetimeDefinition = new LifetimeDefinition();
    var lifetime = lifetimeDefinition.Lifetime;
    var scope = new RiderGlobalScope(lifetime, new ComponentContainer(lifetime),
      new DotMemoryShutdown(new ApplicationShutdownRequests(lifetimeDefinition)), new DotMemoryRiderGuiScope());
    var backend = new DotMemoryBackendModel();
    new Launcher(lifetime, scope).Configure(backend, lifetime);
    var home = scope.Create<MainRiderViewModel>();
    // Entries end with a process id in parentheses, so the test process itself must be listed
    // among the running processes.
    Assert.Contains(home.RunningProcesses, p => p.EndsWith($"({Environment.ProcessId})"));

    // A GUID in the temporary file name keeps runs from colliding; the file holds a default
    // profile configuration under a Configuration root element.
    var file = Path.Combine(Path.GetTempPath(), $"profile-{Guid.NewGuid():N}.xml");
    var document = new XmlDocument();
    // AppendChild returns the new root element, which the cast hands to WriteToXml to fill.
    new ProfileConfiguration().WriteToXml((XmlElement)document.AppendChild(document.CreateElement("Configuration"))!);
    document.Save(file);
    backend.Profile.Fire(file);
    // Two rounds of queued jobs are run so that jobs queued by the first round also run before the
    // check.
    Dispatcher.UIThread.RunJobs();
    Dispatcher.UIThread.RunJobs();

    // Profiling with one configuration file yields exactly one recent workspace.
    Assert.Single(home.RecentWorkspaces);

    // The open command asks 016 for the frontend's file dialog; the path it answers is opened and selected.
    new DotMemoryRiderExternalProcessComponent(new SolutionModel(new Solution()), new CanStart(), new RdDispatcher(lifetime),
      new FileDialog("/tmp/chosen.dmw"), Logger.GetLogger("test")).OnModelCreated(lifetime, backend);
    // The command goes through the backend model to the component bound above, whose stub dialog
    // answers with a fixed path.
    home.OpenWorkspace();
    Dispatcher.UIThread.RunJobs();

    // The answered path is both selected on the backend and put first in the recent list.
    Assert.Equal("/tmp/chosen.dmw", backend.SelectedWorkspacePath.Value);
    Assert.Equal("/tmp/chosen.dmw", home.RecentWorkspaces[0]);
  }

  /// <summary>
  /// Always allows profiling to start.
  /// </summary>
  private sealed class CanStart : IRdCanStartProfiling
  {
    public IViewableProperty<bool> CanStartProfiling { get; } = new ViewableProperty<bool>(true);
  }

  /// <summary>
  /// Answers every open-file request with the fixed path given, whatever the title, file types or
  /// initial directory.
  /// </summary>
  private sealed class FileDialog(string answer) : ICommonFileDialogs
  {
    public FileSystemPath BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null) =>
      FileSystemPath.Parse(answer);
  }
}
