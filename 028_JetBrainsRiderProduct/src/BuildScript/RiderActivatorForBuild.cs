/*
 * Describes the Rider product to packaging. A build step finds the subplatform defined by this
 * class and, when it is a sources subplatform, returns one packaging component carrying product
 * info, install options and a XAML icon. It pairs that component with one license agreement for
 * the same subplatform. When the subplatform is not found or is not from sources, both arrays are
 * empty, so neither a component nor an agreement is added.
 */
using System;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application.Eula;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Util;

namespace JetBrains.Rider.Product.BuildScript
{
  public class RiderActivatorForBuild
  {
    /// <summary>
    /// WPF DrawingBrush markup kept as text and assigned verbatim to ProductInfo.Icon. It draws
    /// inside a 32 by 32 clip area, and Stretch Uniform scales it to the target while keeping its
    /// proportions.
    /// </summary>
    public const string Icon = @"<DrawingBrush xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" Stretch=""Uniform"">
<DrawingBrush.Drawing>
<DrawingGroup ClipGeometry=""M0,0 V32 H32 V0 H0 Z"">
<DrawingGroup.Transform>
<TranslateTransform X=""0"" Y=""2.4560111455684819E-07"" />
</DrawingGroup.Transform>
<GeometryDrawing Brush=""#FF007DFE"" Geometry=""F1 M32,32z M0,0z M24.026,29.09L29.964,29.09A2.036,2.036,0,0,0,32,27.054L32,21.3C32,20.706,31.74,20.141,31.289,19.754L12.209,3.4C11.839,3.084,11.369,2.91,10.883,2.91L4.945,2.91A2.036,2.036,0,0,0,2.91,4.945L2.91,10.7C2.91,11.294,3.17,11.859,3.62,12.246L22.7,28.6C23.07,28.917,23.54,29.09,24.026,29.09"" />
<GeometryDrawing Geometry=""F1 M32,32z M0,0z M24.74,29.09L29.964,29.09A2.036,2.036,0,0,0,32,27.056L32,20.509Q32,20.365,31.98,20.221L29.34,1.748A2.036,2.036,0,0,0,27.326,0L19.489,0A2.036,2.036,0,0,0,17.453,2.037L17.455,11.307C17.455,11.525,17.49,11.742,17.56,11.95L22.81,27.699A2.04,2.04,0,0,0,24.741,29.091"">
<GeometryDrawing.Brush>
<LinearGradientBrush StartPoint=""32.359,28.189"" EndPoint=""19.927,1.376"" MappingMode=""Absolute"" SpreadMethod=""Pad"" Opacity=""1"">
<GradientStop Color=""#FF007DFE"" Offset=""0.21"" />
<GradientStop Color=""#FFFFB700"" Offset=""0.55"" />
</LinearGradientBrush>
</GeometryDrawing.Brush>
</GeometryDrawing>
<GeometryDrawing Geometry=""F1 M32,32z M0,0z M2.036,32L19.02,32C19.835,32,20.571,31.515,20.892,30.766L28.926,12.021A2,2,0,0,0,29.091,11.218L29.091,2.036A2.036,2.036,0,0,0,27.054,0L18.072,0C17.669,0,17.276,0.12,16.942,0.343L0.906,11.044A2.04,2.04,0,0,0,0,12.738L0,29.964C0,31.088,0.912,32,2.036,32"">
<GeometryDrawing.Brush>
<LinearGradientBrush StartPoint=""29.889,1.991"" EndPoint=""0.536,31.343"" MappingMode=""Absolute"" SpreadMethod=""Pad"" Opacity=""1"">
<GradientStop Color=""#FFFFB700"" Offset=""0.23"" />
<GradientStop Color=""#FFFF0A67"" Offset=""0.73"" />
</LinearGradientBrush>
</GeometryDrawing.Brush>
</GeometryDrawing>
<GeometryDrawing Brush=""#FF000000"" Geometry=""F1 M32,32z M0,0z M26,6L6,6 6,26 26,26z"" />
<GeometryDrawing Brush=""#FFFFFFFF"" Geometry=""F1 M32,32z M0,0z M16,22L9,22 9,23 16,23z M10.432,13.73L11.712,13.73 13.347,16.6 15.047,16.6 13.237,13.556C13.357,13.517,13.486,13.49,13.597,13.438Q14.217,13.135 14.547,12.597 14.884,12.059 14.884,11.348C14.884,10.873,14.774,10.473,14.552,10.12A2.2,2.2,0,0,0,13.619,9.292Q13.01,8.998,12.213,9L8.95,9 8.95,16.6 10.432,16.6z M10.432,10.235L12.115,10.235Q12.49,10.237 12.767,10.371 13.049,10.511 13.201,10.765C13.302,10.935 13.353,11.131 13.353,11.362 13.353,11.593 13.303,11.789 13.201,11.966A1.03,1.03,0,0,1,12.767,12.359A1.4,1.4,0,0,1,12.115,12.495L10.432,12.495z M22.303,10.846A3.5,3.5,0,0,0,20.962,9.489Q20.109,9,19.029,9L16.136,9 16.136,16.6 19.029,16.6Q20.109,16.6,20.962,16.111A3.5,3.5,0,0,0,22.302,14.761Q22.786,13.887 22.786,12.8 22.786,11.71 22.303,10.846 M20.989,14.143Q20.713,14.715 20.202,15.012 19.692,15.317 19.013,15.317L17.618,15.317 17.618,10.283 19.013,10.283Q19.691,10.283 20.202,10.588 20.712,10.884 20.989,11.456 21.266,12.026 21.266,12.8 21.266,13.574 20.989,14.143"" />
</DrawingGroup>
</DrawingBrush.Drawing>
</DrawingBrush>";

    /// <summary>
    /// Returns a tuple so the component and its agreement come out of one step. Both arrays have
    /// the same length, zero or one, and their entries share the same subplatform name.
    /// </summary>
    [JetBrains.Build.BuildStep]
    public static (SubplatformComponentForPackagingFast[], LicenseAgreementForSubplatform[]) ProductMetaDependency(
      AllAssembliesOnEverything allass, BuiltOn builton,
      Application.BuildScript.Application.Eula.ToolboxSubscriptionAgreementArtifact licenseAgreement)
    {
      // The as cast turns any result that is not a SubplatformOnSources, including null, into
      // null, so the check below handles a missing subplatform and a non-source one the same way.
      var res = allass.FindSubplatformByClass<RiderActivatorForBuild>() as SubplatformOnSources;
      
      // Empty arrays rather than null keep consumers of this step free of null checks.
      if (res == null)
        return (EmptyArray.GetInstance<SubplatformComponentForPackagingFast>(),
          EmptyArray.GetInstance<LicenseAgreementForSubplatform>());
      
      // BuildDate comes from the BuiltOn artifact's UTC time, while SubscriptionCheckDate uses a
      // fixed licensing constant, so the two can differ. Version and marketing strings come from
      // GlobalDefines. InstallOptions ORs four flags together, and VsHosts is set to null
      // explicitly.
      return (new[] { new SubplatformComponentForPackagingFast(res.Name,
        new JetPackageMetadata
        {
          ProductInfo = new ProductInfo
          {
            SubscriptionCheckDate = UltimateLicensingConstants.ProductBuiltDateUsedForSubscriptionCheck,
            ProductPresentableName = "Rider",
            ProductTechnicalName = "Rider",
            ProductDetails = "Fast & powerful, cross-platform .NET IDE",
            BuildDate = builton.BuiltOnUtc,
            ProductUrl = "https://www.vendor.example/rider/",
            ProductUrlEvaluate = "https://www.vendor.example/rider/",
            CompanyName = "Example Vendor",
            CompanyNameLegal = "Example Vendor s.r.o.",
            Version = GlobalDefines.SemanticVersion,
            VersionMarketingString = GlobalDefines.FullMarketingVersionString,
            Icon = Icon
          },
          Spec = new JetSubplatformSpec
          {
            HostName = "Rider",
            VsHosts = null,
            InstallOptions = ProductInstallSpec.CanExport |
                             ProductInstallSpec.CanEvaluate |
                             ProductInstallSpec.DisplayInProductSelector |
                             ProductInstallSpec.CanDetect
          },
        })
      }, new[]
      {
        new LicenseAgreementForSubplatform(res.Name, licenseAgreement)
      });
    }
  }
}
