// Stands in for the protocol framework's RdReflectionBindableBase: a model whose reactive members the reflection activator creates.
using JetBrains.Rd.Base;

namespace JetBrains.Rd.Reflection
{
  public abstract class RdReflectionBindableBase : RdBindableBase
  {
    private static ReflectionSerializersFacade ourFacade;

    protected RdReflectionBindableBase()
    {
    }

    /// <summary>With <paramref name="activate"/> set, the reactive members are created at once, for a model the code creates with new.</summary>
    protected RdReflectionBindableBase(bool activate)
    {
      if (activate) (ourFacade ??= new ReflectionSerializersFacade()).Activator.ReflectionInit(this);
    }
  }
}
