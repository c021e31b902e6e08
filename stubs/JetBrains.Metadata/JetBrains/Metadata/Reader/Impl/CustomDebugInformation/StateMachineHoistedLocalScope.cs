// Stand-in for the host metadata reader's scope of one hoisted local: its first and last IL offsets.
namespace JetBrains.Metadata.Reader.Impl.CustomDebugInformation
{
  public readonly record struct StateMachineHoistedLocalScope(int StartOffset, int EndOffset);
}
