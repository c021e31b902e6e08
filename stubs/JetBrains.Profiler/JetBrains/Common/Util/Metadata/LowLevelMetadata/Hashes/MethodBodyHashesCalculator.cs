// Stands in for the profiler libraries' hash of a method's body: a 64-bit FNV-1a hash of its IL.
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Utils.PE;

namespace JetBrains.Common.Util.Metadata.LowLevelMetadata.Hashes;

public class MethodBodyHashesCalculator
{
  private readonly LowLevelMetadataWithoutCache myMetadata;
  private readonly PEFile myPeFile;

  public MethodBodyHashesCalculator(LowLevelMetadataWithoutCache metadata, PEFile peFile)
  {
    myMetadata = metadata;
    myPeFile = peFile;
  }

  public long CalculateMethodBodyHash(MetadataToken method) =>
    HashEx.ComputeHash(myPeFile.GetMethodBodyIL(myMetadata.GetMethodProperties(method).RelativeVirtualAddress));
}
