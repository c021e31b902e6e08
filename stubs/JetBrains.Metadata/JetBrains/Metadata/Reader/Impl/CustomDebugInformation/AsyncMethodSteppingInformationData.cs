// Stand-in for the host metadata reader's async stepping record of a method's symbols: its yield and resume points.
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public class AsyncMethodSteppingInformationData
  {
    public AsyncMethodSteppingInformationData(int[] yieldOffsets, int[] resumeOffsets, MetadataToken[] resumeMethods)
    {
      YieldOffsets = yieldOffsets;
      ResumeOffsets = resumeOffsets;
      ResumeMethods = resumeMethods;
    }

    public int[] YieldOffsets { get; }
    public int[] ResumeOffsets { get; }
    public MetadataToken[] ResumeMethods { get; }
  }
}
