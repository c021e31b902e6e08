// Stands in for the lifetimes library's SequentialLifetimes: hands out one nested lifetime at a time, ending the previous one first.
using System;

namespace JetBrains.Lifetimes
{
  public class SequentialLifetimes
  {
    private readonly Lifetime myParent;
    private LifetimeDefinition myCurrent = LifetimeDefinition.TerminatedDefinition;

    public SequentialLifetimes(Lifetime parent)
    {
      myParent = parent;
    }

    public Lifetime Next()
    {
      TerminateCurrent();
      var next = new LifetimeDefinition(myParent);
      myCurrent = next;
      return next.Lifetime;
    }

    /// <summary>Ends the current lifetime and runs the action with the next one.</summary>
    public void Next(Action<Lifetime> action) => action(Next());

    public void TerminateCurrent() => myCurrent.Terminate();
  }
}
