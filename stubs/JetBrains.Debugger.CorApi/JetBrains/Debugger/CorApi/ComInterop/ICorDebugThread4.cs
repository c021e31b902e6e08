// Stand-in for the CLR debugging API interface ICorDebugThread4: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread4
  {
    int GetBlockingObjects(out ICorDebugBlockingObjectEnum blockingObjects);
    int GetCurrentCustomDebuggerNotification(out ICorDebugValue notification);

    /// <summary>The binding's returning form of <see cref="GetBlockingObjects(out ICorDebugBlockingObjectEnum)"/>: the objects the thread waits on; throws on a failed call.</summary>
    CorDebugBlockingObject[] GetBlockingObjects()
    {
      var hr = GetBlockingObjects(out var blockingObjects);
      if (hr < 0) throw new System.Runtime.InteropServices.COMException("GetBlockingObjects", hr);
      return SharpGenUtil.CorEnumerationEx.ToList<ICorDebugBlockingObjectEnum, CorDebugBlockingObject>(
        blockingObjects, (e, count, values, out fetched) => e.Next(count, values, out fetched)).ToArray();
    }
  }
}
