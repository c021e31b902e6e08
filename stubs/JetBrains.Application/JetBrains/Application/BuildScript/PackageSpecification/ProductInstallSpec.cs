// Stands in for the host build script's install options of a product.
using System;

namespace JetBrains.Application.BuildScript.PackageSpecification;

[Flags]
public enum ProductInstallSpec
{
  None = 0,
  CanExport = 1,
  CanEvaluate = 2,
  DisplayInProductSelector = 4,
  CanDetect = 8
}
