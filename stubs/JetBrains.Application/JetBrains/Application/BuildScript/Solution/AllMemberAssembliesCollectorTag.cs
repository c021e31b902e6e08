// Stands in for the host build script's tags of the stages at which the product's packages are collected.
namespace JetBrains.Application.BuildScript.Solution;

public static class AllMemberAssembliesCollectorTag
{
  public const string PackageBuildAndSign = nameof(PackageBuildAndSign);
}
