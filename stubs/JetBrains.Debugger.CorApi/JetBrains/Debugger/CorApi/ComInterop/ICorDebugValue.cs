// Stand-in for the CLR debugging API interface ICorDebugValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValue
  {
    int GetType(out CorElementType type);
    int GetSize(out uint size);
    int GetAddress(out ulong address);
  }
}
