/*
 * Wraps an IL frame together with its second API interface, which is used to read the frame's type
 * arguments.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.Frames
{
  internal class CorIlFrame2 : CorIlFrame, ICorIlFrame2
  {
    private readonly ICorDebugILFrame2 myILFrame2;

    public CorIlFrame2(DebugKind kind, [NotNull] ICorDebugILFrame ilFrame, [NotNull] ICorDebugILFrame2 ilFrame2) : base(kind, ilFrame)
    {
      myILFrame2 = ilFrame2;
    }

    public IList<ICorDebugType> EnumerateTypeParameters()
    {
      // The arguments are read in batches of 16 until a batch comes back short: 20 arguments take
      // batches of 16 and 4, and exactly 16 take one more call that fetches 0.
      myILFrame2.EnumerateTypeParameters(out var typeEnum).AssertSucceeded("myILFrame2.EnumerateTypeParameters(out typeEnum)");
      var result = new List<ICorDebugType>();
      var buffer = new ICorDebugType[16];
      uint fetched;
      do
      {
        typeEnum.Next((uint) buffer.Length, buffer, out fetched).AssertSucceeded("typeEnum.Next");
        for (var i = 0; i < fetched; i++)
          result.Add(buffer[i]);
      } while (fetched == buffer.Length);
      return result;
    }
  }
}
