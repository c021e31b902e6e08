using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>An IL frame that also gives the type arguments of its class and method.</summary>
  public interface ICorIlFrame2 : ICorIlFrame
  {
    /// <summary>The class's type arguments, then the method's.</summary>
    IList<ICorDebugType> EnumerateTypeParameters();
  }
}
