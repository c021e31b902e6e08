// Creates the reactive members of the plug-in's models that code constructs with values.
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  internal static class DotCoverModels
  {
    private static readonly ReflectionRdActivator ourActivator = new ReflectionRdActivator(new ReflectionSerializers());

    public static void Init(object model) => ourActivator.ReflectionInit(model);
  }
}
