/*
 * Finds the build subplatform by this class and exposes that subplatform, or just its name.
 */
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  internal class CurrentSubplatformLocator
  {
    public static Subplatform GetSubplatform(AllAssembliesOnEverything allass)
    {
      return allass.FindSubplatformByClass<CurrentSubplatformLocator>();
    }

    public static SubplatformName GetSubplatformName(AllAssembliesOnEverything allass)
    {
      return GetSubplatform(allass).Name;
    }
  }
}
