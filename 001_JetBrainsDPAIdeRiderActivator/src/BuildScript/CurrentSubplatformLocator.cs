/*
 * Finds the build subplatform that contains this class and hands build steps either the
 * subplatform or just its name.
 */
using System.Collections.Concurrent;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Util;


namespace JetBrains.DPA.Ide.RiderActivator.BuildScript;

class CurrentSubplatformLocator
{
  /// <summary>
  /// The generic argument only picks this class, so the lookup returns the subplatform holding this
  /// assembly.
  /// </summary>
  public static Subplatform GetSubplatform(AllAssembliesOnEverything allass) => allass.FindSubplatformByClass<CurrentSubplatformLocator>();

  public static SubplatformName GetSubplatformName(AllAssembliesOnEverything allass) => GetSubplatform(allass).Name;
}
