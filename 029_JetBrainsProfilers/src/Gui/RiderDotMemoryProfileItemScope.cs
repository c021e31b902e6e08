/*
 * Profile item scope for Rider that keeps the base dotMemory scope's setup and changes only one
 * binding.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Util.DataPipes;
using JetBrains.dotMemory.Home.GUI.Avalonia.Assembler.Scoping;
using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Gui;

public class RiderDotMemoryProfileItemScope(
  Lifetime lifetime,
  [NotNull] Builder parentBuilder,
  [NotNull] IComponentContainer shell,
  [NotNull] IHomeActivator homeActivator
  ) 
  : DotMemoryProfileItemScope(lifetime, parentBuilder, shell, homeActivator)
{
  protected override void BindOtherDependencies()
  {
    // Overrides IGlobalHomeActivator with an activator built over a provider created with true,
    // replacing whatever the base scope bound.
    this.Builder.TreatOverride<IGlobalHomeActivator>().AsInstance((IGlobalHomeActivator) new GlobalHomeActivator(DataProviders.Create(true)));
  }
}
