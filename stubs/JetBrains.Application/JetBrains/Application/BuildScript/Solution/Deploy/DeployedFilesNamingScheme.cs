// Stands in for the host build script's naming of the files a deployment lays out.

namespace JetBrains.Application.BuildScript.Solution.Deploy;

public class DeployedFilesNamingScheme
{
}
