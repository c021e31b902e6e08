/*
 * Adds the profiler console-tools subplatform to packaging metadata, marked as complementing
 * Rider, but only when that subplatform is present among the assemblies on sources. When it is
 * absent, the build step contributes nothing.
 */
using System;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Util;

namespace JetBrains.Rider.Product.BuildScript
{
  public static class BackendProfilerTool
  {
    public const string ProductTechnicalName = "BackendProfiler";
    public static readonly SubplatformName ToolSubplatformName = new SubplatformName((RelativePath)"Profilers\\Combined\\ConsoleTools\\BundleForRider");
    public static readonly RelativePath ToolFolder = (RelativePath)"tools/profiler";

    #region Build Script: Package

    [JetBrains.Build.BuildStep]
    public static SubplatformComponentForPackagingFast[] ProductMetaDependency(AllAssembliesOnSources allassSrc) {
      if (!allassSrc.Has(ToolSubplatformName))
          return Array.Empty<SubplatformComponentForPackagingFast>();
      
      // Only Spec is filled in the metadata. ProductInfo and the other fields keep their defaults,
      // so the package is described by the complemented product name alone.
      return new[] { new SubplatformComponentForPackagingFast(
        ToolSubplatformName,
        new JetPackageMetadata {
          Spec = new JetSubplatformSpec {
            ComplementedProductName = "Rider"
          },
        }),
      };
    }

    #endregion
  }
}
