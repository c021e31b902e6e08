/*
 * Registers the Rider-specific services that the dotMemory GUI needs in its home and workspace
 * scopes. The home registration binds a shared solution-filter flag, a view model, dummy window
 * and activity state, a Rider profile item scope and a snapshot filter factory. The workspace
 * registration binds probe state handling and a control viewer, then wires the running state and
 * activates each profiling session controller. Probing scope registration adds nothing.
 */
using System;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Application.Components;
using JetBrains.Application.UI.Components;
using JetBrains.ComponentModel;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DotMemory.Rider.GUI;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.DotMemory.Rider.GUI.Components;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.DotMemory.Rider.GUI.Views;
using JetBrains.dotMemory.Core;
using JetBrains.dotMemory.Home.Presentation.Services;
using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
using JetBrains.dotMemory.Model.Interface;
using JetBrains.dotMemory.Profiling.v1;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.dotMemory.StandaloneComponents.Backend.Pipeline;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Assembler.Scoping;
using JetBrains.Profiler.Home.Presentation.Services;
using JetBrains.Profilers.Components;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.Profilers.Gui;

public class DotMemoryRiderGuiScope :
  BaseRiderGuiScope
{
  protected override void RegisterGlobalScopeHomeServicesInternal(
    Lifetime homeLifetime,
    IFactory factory,
    IComponentContainer shellComponentContainer,
    Builder builder)
  {
    // One controller, starting at false, is both registered for IDataController<bool> and passed
    // to the snapshot filter factory, so both see the same value.
    IDataController<bool> filterBySolution = DataProviders.Create(false);
    builder.Treat<IDataController<bool>>().AsInstance(filterBySolution);
    builder.Treat<MainRiderViewModel>().AsIs().AsSingleton(homeLifetime);
    builder.Treat<IsApplicationActiveStateDummy>().AsIs().AsSingleton(homeLifetime);
    // Maps the interface onto the singleton registered just above rather than a separate instance.
    builder.Treat<IIsApplicationActiveState>().As<IsApplicationActiveStateDummy>();
    builder.Treat<IMainWindowStateService>().AsCreated<DummyWindowStateService>().AsSingleton(homeLifetime);
    // TreatOverride replaces any earlier IProfileItemScope binding. Each scope is built per
    // activator, with the home lifetime and this same builder as its parent.
    builder.TreatOverride<IProfileItemScope>().AsCreatedWith((Func<IHomeActivator, IProfileItemScope>) (activator => (IProfileItemScope) new RiderDotMemoryProfileItemScope(homeLifetime, builder, shellComponentContainer, activator)));
    builder.Treat<ISnapshotFilterFactory>().AsCreatedWith(() => (ISnapshotFilterFactory) new SnapshotBySolutionFilterFactory(filterBySolution, factory.Create<RunnableSolutionProjects>())).AsSingleton();
    builder.Treat<CurrentDmInstanceOpenedWorkspaces>().AsSingleton();
  }

  public override void RegisterWorkspaceScopeUiServices(
    Lifetime guiLifetime,
    IFactory factory,
    IReadonlyCollectionEvents<IProfilingSessionScope> profilingSessionScopes,
    Builder builder)
  {
    // A delegate that does nothing, so no floating profiling controller is shown for a session.
    ProbingScope.ShowFloatingProfilingControllerForProfilingSession nopFloatingController = (ProbingScope.ShowFloatingProfilingControllerForProfilingSession) (_ => { });
    builder.Treat<ProfilerStateTracker>().AsIs().AsSingleton();
    builder.Treat<IProbeStateTransform>().AsInstance((IProbeStateTransform) new RiderProbeStateTransform());
    builder.Treat<IDataProvider<ProbingScope.ShowFloatingProfilingControllerForProfilingSession>>().AsCreatedWith(() => nopFloatingController.AsDataProvider());
    builder.Treat<ControlViewer>().AsCreated<RiderControlViewer>().AsSingleton(guiLifetime);
    // Sets the tracker's running state to a RunningMode property obtained from the factory; this
    // needs the tracker registration above to be in place first.
    factory.Create<ProfilerStateTracker>().RunningState.Value = factory.Create<IProperty<RunningMode>>();
    // For every profiling session scope, current and added later, its controller provider is
    // activated for that item's lifetime within guiLifetime.
    profilingSessionScopes.ForEachItem<IProfilingSessionScope>(guiLifetime, (lifetime, scope) => scope.Create<IDataProvider<IProfilingSessionController>>().Activate(lifetime));
  }

  public override void RegisterProbingScopeUiServices(
    Lifetime probingLifetime,
    IFactory factory,
    Builder builder)
  {
  }
}
