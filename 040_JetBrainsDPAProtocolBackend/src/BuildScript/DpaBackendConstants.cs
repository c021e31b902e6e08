/*
 * Holds the backend host assembly name, entry point and extra-content folder that the other build
 * steps share, and finds the subplatform that owns this class.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using JetBrains.Annotations;
  using JetBrains.Application.BuildScript;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Build;
  using JetBrains.Util;

  internal class DpaBackendConstants
  {
    public const string DpaBackendHost = "JetBrains.DPA.Protocol.Backend";
    /// <summary>
    /// Full type name of the entry class, passed together with the method name to the .NET
    /// Framework launcher command line.
    /// </summary>
    public const string DpaBackendEntryPointNamespace = "JetBrains.DPA.Protocol.Backend.Program";
    public const string DpaBackendEntryPointMethodName = "Main";

    /// <summary>
    /// Relative to the subplatform folder in the product home directory.
    /// </summary>
    public const string ExtraContent = @"VS.Backend/Content";

    public static Subplatform GetSubplatform(AllAssembliesOnEverything allass) =>
      allass.FindSubplatformByClass<DpaBackendConstants>();

    public static SubplatformName GetSubplatformName(AllAssembliesOnEverything allass) =>
      GetSubplatform(allass).Name;
  }
}
