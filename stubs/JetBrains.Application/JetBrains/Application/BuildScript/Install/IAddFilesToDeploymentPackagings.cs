// Stands in for the host build script's contributors of extra files to the packages a deployment extracts.

namespace JetBrains.Application.BuildScript.Install;

public interface IAddFilesToDeploymentPackagings
{
}
