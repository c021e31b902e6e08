// Stands in for the host build script's artifact asking for one file to be packaged with a subplatform.
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Util.Storage;

namespace JetBrains.Application.BuildScript.Compile;

public sealed record SubplatformFileForPackagingFast(ImmutableFileItem File, SubplatformName SubplatformName)
{
  public SubplatformFileForPackagingFast(SubplatformName subplatformName, ImmutableFileItem file) : this(file, subplatformName)
  {
  }
}
