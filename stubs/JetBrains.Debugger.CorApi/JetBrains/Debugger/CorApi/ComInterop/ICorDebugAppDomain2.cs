// Stand-in for the CLR debugging API interface ICorDebugAppDomain2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomain2
  {
    int GetArrayOrPointerType(CorElementType elementType, uint rank, ICorDebugType typeArgument, out ICorDebugType type);
  }
}
