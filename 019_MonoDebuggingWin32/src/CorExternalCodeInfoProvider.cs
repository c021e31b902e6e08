/*
 * Answers the base external-code provider's two questions for CorApi frames and debuggee types:
 * whether an item counts as user code, and which assembly it comes from. Frames defer to their own
 * just-my-code check and find their assembly through method info, while types always count as user
 * code and find theirs through metadata. The session is kept for these lookups.
 */
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Win32
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExternalCodeInfoProvider : ExternalCodeInfoProvider<ICorFrame, ICorDebugType>
  {
    readonly CorDebuggerSession mySession;

    public CorExternalCodeInfoProvider(IEnumerable<ICustomExternalCodeInfoProvider> providers, JetBrains.Util.ILogger logger
      , CorDebuggerSession session)
      : base(providers, logger)
    {
      mySession = session;
    }

    protected override bool IsJustMyCode(ICorFrame frame)
    {
      return frame.IsJustMyCodeFrame();
    }

    protected override AssemblyNameInfo GetAssemblyInfo(ICorFrame frame)
    {
      // When no function can be obtained for the frame, no assembly can be found, so null is
      // returned.
      var function = frame.GetFunctionSafe();
      if (function == null)
        return null;

      // A missing method, declaring type or assembly name anywhere in this chain yields null.
      return function.GetMethodInfo(mySession)?.Method?.DeclaringType?.DeclaringAssemblyName;
    }

    protected override bool IsJustMyCode(ICorDebugType type)
    {
      // Types are never classed as external code by this check.
      return true;
    }

    protected override AssemblyNameInfo GetAssemblyInfo(ICorDebugType type)
    {
      return type.GetMetadataType(mySession).GetTypeInfoForMetadataType()?.DeclaringAssemblyName;
    }
  }
}
