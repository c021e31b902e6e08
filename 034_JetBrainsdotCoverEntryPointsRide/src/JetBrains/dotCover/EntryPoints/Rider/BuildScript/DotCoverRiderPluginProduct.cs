/*
 * Describes the dotCover for Rider plugin product to the build script through names, a dot-files
 * folder and a subplatform name. The ProductMetaDependency build step returns an empty array when
 * the sources lack this subplatform. Otherwise it returns one packaging component whose metadata
 * marks it as complementing Rider.
 */
using System.Runtime.CompilerServices;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Build;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.BuildScript
{
    public class DotCoverRiderPluginProduct
    {
        [BuildStep]
        public static SubplatformComponentForPackagingFast[] ProductMetaDependency(AllAssembliesOnSources allassSrc)
        {
          // ThisSubplatformName is a static field initializer, so it is set before this static
          // method first runs.
          if (!allassSrc.Has(ThisSubplatformName))
            return EmptyArray.GetInstance<SubplatformComponentForPackagingFast>();
          return new [] {
              new SubplatformComponentForPackagingFast (
                  ThisSubplatformName,
                  new JetPackageMetadata
                  {
                      Spec = new JetSubplatformSpec
                      {
                          ComplementedProductName = "Rider",
                      }
                  }
              )
          };
        }

        public static readonly JetBrains.Util.RelativePath DotFilesFolder = (RelativePath) @"plugins\dotCover\DotFiles";

        public static readonly string ProductTechnicalName = "DotCoverRider";
        public static readonly string ProductPresentableName = "dotCover for Rider";
        public static readonly string ProductDetails = "dotCover integration into Rider";
        public static readonly string ProductUrl = "https://coverage-tool.example";
        
        public static SubplatformName ThisSubplatformName = new SubplatformName ((RelativePath) @"dotCover\EntryPoints.Rider");
    }
}
