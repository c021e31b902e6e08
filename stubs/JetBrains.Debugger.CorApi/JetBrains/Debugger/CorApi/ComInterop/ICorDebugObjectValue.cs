// Stand-in for the CLR debugging API interface ICorDebugObjectValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugObjectValue : ICorDebugValue
  {
    int GetClass(out ICorDebugClass corClass);
    int GetFieldValue(ICorDebugClass corClass, uint fieldDef, out ICorDebugValue value);
  }
}
