/*
 * Build step that lists two runtimeconfig.json files, one for Windows and one for netcore, as
 * packaging artifacts for the subplatform that holds this class. It reads each file from the
 * ClrStack.Worker folder under that subplatform's directory in the product home. When that
 * subplatform is not built from sources, the step outputs an empty array instead.
 */
using System;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Storage;

namespace JetBrains.ClrStack.Worker.BuildScript;

public class CopyClrStackWorkerRuntimeConfig
{
  [BuildStep]
  public static void Run([NotNull] ProductHomeDirArtifact homedir,
                         [NotNull] out SubplatformFileForPackagingFast[] compileArtifacts,
                         AllAssembliesOnEverything aas)
  {
    if (homedir is null) throw new ArgumentNullException(nameof(homedir));

    var sub = aas.FindSubplatformByClass<CopyClrStackWorkerRuntimeConfig>() as SubplatformOnSources;

    // Called only from the default branch, where sub is non-null. For a subplatform path P, it
    // reads ProductHomeDir/P/ClrStack.Worker/fileName.
    SubplatformFileForPackagingFast CopyFileToOutputRequest(string fileName) =>
      new(ImmutableFileItem
            .CreateFromDisk(homedir.ProductHomeDir / sub.Name.RelativePath / @"ClrStack.Worker" / fileName), sub.Name);

    switch (sub)
    {
      case null:
        compileArtifacts = EmptyArray.GetInstance<SubplatformFileForPackagingFast>();
        break;
      default:
        compileArtifacts = new[]
        {
          CopyFileToOutputRequest(@"JetBrains.ClrStack.Worker.windows.runtimeconfig.json"),
          CopyFileToOutputRequest(@"JetBrains.ClrStack.Worker.netcore.runtimeconfig.json"),
        };
        break;
    }
  }
}
