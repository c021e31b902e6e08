// Stand-in for the CLR debugging API interface ICorDebugReferenceValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugReferenceValue : ICorDebugValue
  {
    int GetValue(out ulong address);
    int SetValue(ulong address);
    int IsNull(out int isNull);
    int Dereference(out ICorDebugValue value);
  }
}
