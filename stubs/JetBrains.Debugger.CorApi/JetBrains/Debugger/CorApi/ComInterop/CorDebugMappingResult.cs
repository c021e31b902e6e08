// Stand-in for the CLR debugging API enumeration CorDebugMappingResult: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugMappingResult
  {
    MappingResult_Exact,
  }
}
