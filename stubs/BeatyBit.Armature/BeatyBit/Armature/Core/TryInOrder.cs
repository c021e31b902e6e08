// Stands in for the Armature DI container's TryInOrder action: runs its actions in order.
using System.Collections.Generic;

namespace BeatyBit.Armature.Core
{
  public class TryInOrder : IBuildAction
  {
    public readonly List<IBuildAction> Actions = new List<IBuildAction>();

    public TryInOrder Add(IBuildAction action)
    {
      Actions.Add(action);
      return this;
    }

    public void Process(IBuildSession buildSession)
    {
      foreach (var action in Actions) action.Process(buildSession);
    }

    public void PostProcess(IBuildSession buildSession)
    {
      foreach (var action in Actions) action.PostProcess(buildSession);
    }
  }
}
