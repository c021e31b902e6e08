// Stand-in for the CLR debugging API structure CorDebugBlockingObject.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct CorDebugBlockingObject
  {
    public ICorDebugValue pBlockingObject;
  }
}
