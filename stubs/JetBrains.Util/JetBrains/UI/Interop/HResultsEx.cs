// Stands in for the platform's HRESULT extension helpers: success tests and asserting a call succeeded.
using JetBrains.Interop.WinApi;

namespace JetBrains.UI.Interop
{
  public static class HResultsEx
  {
    public static bool FAILED(this int hr) => hr < 0;

    public static bool SUCCEEDED(this int hr) => hr >= 0;

    public static bool FAILED(this HResults hr) => (int)hr < 0;

    public static bool SUCCEEDED(this HResults hr) => (int)hr >= 0;

    /// <summary>A Win32 BOOL as a bool: any value but 0 is true.</summary>
    public static bool ToBool(this int value) => value != 0;

    public static bool Succeeded(this HResults hr) => (int)hr >= 0;

    public static bool Failed(this HResults hr) => (int)hr < 0;

    /// <summary>A bool as a Win32 BOOL: 1 or 0.</summary>
    public static int ToInt(this bool value) => value ? 1 : 0;

    public static string GetFullMessageForHr(this HResults hr) => HResultHelpers.GetFullMessageForHr(hr);

    public static string GetFullMessageForHr(this int hr) => HResultHelpers.GetFullMessageForHr((HResults)hr);

    /// <summary>The exception telling the message and the code when the call failed, else null.</summary>
    public static System.Exception GetExceptionIfFailed(this int hr, string message = "The call failed") =>
      HResultHelpers.GetExceptionIfFailed(hr, message);

    /// <summary>Throws, telling the message and the code, when the call failed.</summary>
    public static void Assert(this HResults hr, string message) => AssertSucceeded((int)hr, message);

    /// <summary>Throws, telling the message and the code, when the call failed.</summary>
    public static void AssertSucceeded(this int hr, string message = "The call failed")
    {
      if (HResultHelpers.GetExceptionIfFailed(hr, message) is { } exception)
        throw exception;
    }
  }
}
