// Stands in for the Armature DI container's build rule for one type and tag: how to create it, once or each time.
using System;

namespace BeatyBit.Armature.Core
{
  public class Registration
  {
    public Func<Builder, object> Factory;
    public bool IsSingleton;
    public bool HasInstance;
    public object Instance;
    public Func<System.Reflection.ParameterInfo, (bool matched, object tag)>[] ArgumentRules = Array.Empty<Func<System.Reflection.ParameterInfo, (bool, object)>>();

    public void Reset()
    {
      HasInstance = false;
      (Instance as IDisposable)?.Dispose();
      Instance = null;
    }
  }
}
