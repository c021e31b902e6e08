// Stand-in for the CLR debugging API interface ICorDebugILFrame: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugILFrame : ICorDebugFrame
  {
    int GetLocalVariable(int index, out ICorDebugValue value);
    int GetArgument(int index, out ICorDebugValue value);
    int GetIP(out uint offset, out CorDebugMappingResult mappingResult);
    int EnumerateLocalVariables(out ICorDebugValueEnum values);
    int EnumerateArguments(out ICorDebugValueEnum values);
    int CanSetIP(uint offset);
    int SetIP(uint offset);
  }
}
