// Stand-in for the CLR debugging API interface ICorDebugStringValue: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStringValue : ICorDebugValue
  {
    int GetLength(out uint length);
    int GetString(uint cchString, out uint fetched, char[] buffer);
  }
}
