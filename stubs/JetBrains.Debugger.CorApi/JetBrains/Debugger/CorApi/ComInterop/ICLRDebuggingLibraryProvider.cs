// Stand-in for the CLR debugging API interface ICLRDebuggingLibraryProvider (finds the runtime's debugging libraries, which the debugger hands the API): called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICLRDebuggingLibraryProvider
  {
    int ProvideLibrary(string fileName, uint timestamp, uint sizeOfImage, out System.IntPtr module);
  }
}
