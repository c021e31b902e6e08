// Stands in for the host build script's package specification of a subplatform.

namespace JetBrains.Application.BuildScript.PackageSpecification;

public class JetSubplatformSpec
{
  /// <summary>
  /// The product this subplatform's package complements, e.g. the IDE it ships with.
  /// </summary>
  public string ComplementedProductName { get; set; }
}
