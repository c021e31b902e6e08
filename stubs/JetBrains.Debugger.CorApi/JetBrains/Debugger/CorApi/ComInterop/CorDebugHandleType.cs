// Stand-in for the CLR debugging API enumeration CorDebugHandleType.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugHandleType
  {
    HANDLE_STRONG = 1,
    HANDLE_WEAK_TRACK_RESURRECTION = 2,
    HANDLE_PINNED = 3,
  }
}
