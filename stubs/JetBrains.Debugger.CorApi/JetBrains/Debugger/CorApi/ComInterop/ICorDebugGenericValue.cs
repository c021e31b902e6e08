// Stand-in for the CLR debugging API interface ICorDebugGenericValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugGenericValue : ICorDebugValue
  {
    int GetValue(System.IntPtr to);
    int SetValue(System.IntPtr from);
  }
}
