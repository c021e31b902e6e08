// Stands in for the IDE backend build script's artifact declaring a product that ships bundled with the IDE.
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Util;

namespace JetBrains.Rider.Backend.Install;

public class RiderBundledProductArtifact : System.IComparable<RiderBundledProductArtifact>
{
  public RiderBundledProductArtifact(string productTechnicalName, SubplatformName subplatformName, RelativePath dotFilesFolder, bool isRequired)
  {
    ProductTechnicalName = productTechnicalName;
    SubplatformName = subplatformName;
    DotFilesFolder = dotFilesFolder;
    IsRequired = isRequired;
  }

  public string ProductTechnicalName { get; }

  public SubplatformName SubplatformName { get; }

  /// <summary>
  /// Where the product's dot files go, relative to the IDE's install root.
  /// </summary>
  public RelativePath DotFilesFolder { get; }

  /// <summary>
  /// When false, packaging goes on without this product if it is absent.
  /// </summary>
  public bool IsRequired { get; }

  public string ProductName => ProductTechnicalName;

  /// <summary>
  /// Whether packages the product shares with other bundled products may go into one common plugins folder.
  /// </summary>
  public bool AllowCommonPluginFiles { get; init; } = true;

  public int CompareTo(RiderBundledProductArtifact? other) => string.CompareOrdinal(ProductTechnicalName, other?.ProductTechnicalName);

  public override string ToString() => ProductTechnicalName;
}
