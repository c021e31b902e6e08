// Stand-in for the CLR debugging API interface ICorDebugClass: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugClass
  {
    int GetToken(out uint token);
    int GetModule(out ICorDebugModule module);
    int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value);
  }
}
