// Stands in for the host build script's kind of build chain a build runs in.

namespace JetBrains.Application.BuildScript.PreCompile.ManagedProjectsStuffing.DevKit.Modes;

public enum BuildChainFlavor
{
  Local,
  Server,
}
