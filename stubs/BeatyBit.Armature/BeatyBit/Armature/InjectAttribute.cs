// Stands in for the Armature DI container's inject point attribute on constructors and parameters.
using System;

namespace BeatyBit.Armature
{
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Parameter | AttributeTargets.Property)]
  public class InjectAttribute : Attribute
  {
    public InjectAttribute(object injectionPointId = null)
    {
      InjectionPointId = injectionPointId;
    }

    public object InjectionPointId { get; }
  }
}
