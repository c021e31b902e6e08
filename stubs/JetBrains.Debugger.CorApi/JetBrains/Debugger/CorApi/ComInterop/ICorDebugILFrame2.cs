// Stand-in for the CLR debugging API interface ICorDebugILFrame2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugILFrame2
  {
    int EnumerateTypeParameters(out ICorDebugTypeEnum typeParameters);
    int RemapFunction(uint newILOffset);
  }
}
