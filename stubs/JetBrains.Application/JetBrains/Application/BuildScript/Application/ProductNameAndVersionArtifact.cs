// Stands in for the host build script's artifact naming the product, its company and its version.
namespace JetBrains.Application.BuildScript.Application;

public sealed record ProductNameAndVersionArtifact(string CompanyNameShort, string CompanyNameFull, string ProductName, string Version);
