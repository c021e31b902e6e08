// Stands in for the host build script's product description written into a product's package.
using System;

namespace JetBrains.Application.BuildScript.PackageSpecification;

public class ProductInfo
{
  public DateTime SubscriptionCheckDate { get; set; }

  public string ProductPresentableName { get; set; }

  public string ProductTechnicalName { get; set; }

  public string ProductDetails { get; set; }

  public DateTime BuildDate { get; set; }

  public string ProductUrl { get; set; }

  public string ProductUrlEvaluate { get; set; }

  public string CompanyName { get; set; }

  public string CompanyNameLegal { get; set; }

  public string Version { get; set; }

  public string VersionMarketingString { get; set; }

  public string Icon { get; set; }
}
