// Stand-in for the CLR debugging API interface ICorDebugModule: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModule
  {
    int GetName(uint cchName, out uint pcchName, char[] szName);
    int GetToken(out uint token);
    int GetAssembly(out ICorDebugAssembly assembly);
    int GetMetaDataInterface(ref System.Guid riid, out object metadata);

    /// <summary>The module's assembly; throws when the API fails.</summary>
    ICorDebugAssembly GetAssembly()
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetAssembly(out var assembly));
      return assembly;
    }

    /// <summary>The module's metadata as the interface <typeparamref name="T"/>; throws when the API fails.</summary>
    T GetMetadataInterface<T>() where T : class
    {
      var riid = typeof(T).GUID;
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetMetaDataInterface(ref riid, out var metadata));
      return (T) metadata;
    }
  }
}
