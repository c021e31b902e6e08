// Stands in for the Armature DI container's IfFirstUnit rule: a unit pattern with the action for its stage.
namespace BeatyBit.Armature.Core
{
  public class IfFirstUnit : IBuildStackPattern
  {
    public IfFirstUnit(IUnitPattern pattern)
    {
      Pattern = pattern;
    }

    public IUnitPattern Pattern { get; }
    public IBuildAction Action { get; private set; }
    public object Stage { get; private set; }

    public IfFirstUnit UseBuildAction(IBuildAction action, object stage)
    {
      Action = action;
      Stage = stage;
      return this;
    }
  }
}
