// Stands in for the Armature DI container's build session: what is being built.
using System;

namespace BeatyBit.Armature.Core
{
  public interface IBuildSession
  {
    Type BuildingType { get; }
    BuildResult BuildResult { get; }
    BuildChain Stack { get; }
  }
}
