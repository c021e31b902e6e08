// Stands in for the memory profiler's scope of one profile item: a child DI builder of the home's one.
using BeatyBit.Armature.Core;
using JetBrains.Application.Components;
using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Assembler.Scoping;

namespace JetBrains.dotMemory.Home.GUI.Avalonia.Assembler.Scoping
{
  public class DotMemoryProfileItemScope : IProfileItemScope
  {
    public DotMemoryProfileItemScope(Lifetime lifetime, Builder parentBuilder, IComponentContainer shell, IHomeActivator homeActivator)
    {
      Builder = new Builder("ProfileItem", new[] { BuildStage.Cache, BuildStage.Create }, parentBuilder);
      BindOtherDependencies();
    }

    protected Builder Builder { get; }

    protected virtual void BindOtherDependencies()
    {
    }
  }
}
