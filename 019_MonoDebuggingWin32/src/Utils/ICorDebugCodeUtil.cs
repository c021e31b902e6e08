using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.IL.Visitor;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.Utils
{
  public static class ICorDebugCodeUtil
  {
    /// <summary>The IL instructions of the code that start in [startIp, endIp), as the runtime holds the code now.</summary>
    public static IEnumerable<Instruction> EnumerateILInstructions(ICorDebugCode code, uint startIp, uint endIp)
    {
      code.GetSize(out var size).AssertSucceeded("code.GetSize()");
      var bytes = new byte[size];
      code.GetCode(0, size, size, bytes, out var fetched).AssertSucceeded("code.GetCode()");
      return ILDecoder.Decode(bytes.Take((int) fetched).ToArray()).Where(instruction => instruction.Offset >= startIp && instruction.Offset < endIp);
    }
  }
}
