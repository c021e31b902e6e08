// Stand-in for the CLR debugging API interface ICorDebugAppDomain: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomain
  {
    int GetID(out uint id);
    int GetName(uint cchName, out uint pcchName, char[] szName);

    /// <summary>The domain's id; throws when the API fails.</summary>
    uint GetID()
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetID(out var id));
      return id;
    }

    /// <summary>The domain's name; throws when the API fails.</summary>
    string GetName()
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetName(0, out var length, null));
      var name = new char[length];
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(GetName(length, out length, name));
      return new string(name, 0, (int) System.Math.Max(0, length - 1));
    }
  }
}
