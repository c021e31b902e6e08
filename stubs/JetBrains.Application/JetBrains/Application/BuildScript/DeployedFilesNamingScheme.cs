// Stands in for the host build script's naming of the files a deployment lays out: company, name parts, version and extension joined by dots.
using System.Collections.Immutable;
using JetBrains.Application.BuildScript.Solution.Deploy;

namespace JetBrains.Application.BuildScript;

public class DeployedFilesNamingScheme
{
  private readonly string myCompanyName;

  public DeployedFilesNamingScheme(string companyName, string fullMarketingVersion)
  {
    myCompanyName = companyName;
    FullMarketingVersion = fullMarketingVersion;
  }

  public string FullMarketingVersion { get; }

  public DeployedFileName CompanyName() => new DeployedFileName(this, ImmutableList.Create(myCompanyName));
}
