// Stands in for the host build script's file name under construction by the deployment naming scheme.
using System.Collections.Immutable;
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Solution.Deploy;

public sealed class DeployedFileName
{
  private readonly DeployedFilesNamingScheme myScheme;
  private readonly ImmutableList<string> myParts;

  public DeployedFileName(DeployedFilesNamingScheme scheme, ImmutableList<string> parts)
  {
    myScheme = scheme;
    myParts = parts;
  }

  public DeployedFileName Name(string part) => new DeployedFileName(myScheme, myParts.Add(part));

  public DeployedFileName FullMarketingVersion() => Name(myScheme.FullMarketingVersion);

  public DeployedFileName Extension(string extension) => Name(extension);

  public RelativePath Render() => string.Join(".", myParts);
}
