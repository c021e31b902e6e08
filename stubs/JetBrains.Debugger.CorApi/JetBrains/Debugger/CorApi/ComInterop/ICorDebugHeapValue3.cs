// Stand-in for the CLR debugging API interface ICorDebugHeapValue3: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugHeapValue3
  {
    int GetThreadOwningMonitorLock(out ICorDebugThread thread, out uint acquisitionCount);

    /// <summary>The binding's returning form of <see cref="GetThreadOwningMonitorLock(out ICorDebugThread, out uint)"/>: a null thread when no one owns the lock; throws on a failed call.</summary>
    (ICorDebugThread thread, uint acquisitionCount) GetThreadOwningMonitorLock()
    {
      var hr = GetThreadOwningMonitorLock(out var thread, out var acquisitionCount);
      if (hr < 0) throw new System.Runtime.InteropServices.COMException("GetThreadOwningMonitorLock", hr);
      return (thread, acquisitionCount);
    }
  }
}
