// Stands in for the lifetimes library's SequentialLifetimes: hands out one nested lifetime at a time, ending the previous one first.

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

    public bool IsCurrentTerminated => myCurrent.Status != LifetimeStatus.Alive;

    public Lifetime Next()
    {
      TerminateCurrent();
      var next = new LifetimeDefinition(myParent);
      myCurrent = next;
      return next.Lifetime;
    }

    public void TerminateCurrent() => myCurrent.Terminate();
  }
}
