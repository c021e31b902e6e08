using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Avalonia.Threading;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Profilers.Gui;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.Profilers.Tests;

public class ProfileTests
{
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
    Assert.Contains(home.RunningProcesses, p => p.EndsWith($"({Environment.ProcessId})"));

    var file = Path.Combine(Path.GetTempPath(), $"profile-{Guid.NewGuid():N}.xml");
    var document = new XmlDocument();
    new ProfileConfiguration().WriteToXml((XmlElement)document.AppendChild(document.CreateElement("Configuration"))!);
    document.Save(file);
    backend.Profile.Fire(file);
    Dispatcher.UIThread.RunJobs();
    Dispatcher.UIThread.RunJobs();

    Assert.Single(home.RecentWorkspaces);
  }
}
