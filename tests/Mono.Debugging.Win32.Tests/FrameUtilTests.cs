using System;
using System.Reflection;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Tests
{
  public class FrameUtilTests
  {
    private sealed record Point(int Offset, int StartLine, bool IsHidden) : IManagedSequencePoint
    {
      public int EndLine => StartLine;
      public int StartColumn => 1;
      public int EndColumn => 2;
      public IManagedSymbolDocument Document => null;
    }

    private static readonly IReadonlyModuleSymbols ourSymbols = CorCallTests.Fake.Of<IReadonlyModuleSymbols>((name, args) =>
      (uint) args[0] == 0x06000001
        ? CorCallTests.Fake.Of<IManagedSymbolMethod>((_, _) => new IManagedSequencePoint[] { new Point(0, 10, false), new Point(4, 0xFEEFEE, true), new Point(8, 12, false) })
        : null);

    /// <summary>An IL frame of the method 0x06000001 stopped at the IL offset.</summary>
    private static ICorFrame FrameAt(uint ip) => CorCallTests.Fake.Of<ICorDebugILFrame>((name, args) =>
    {
      if (name == nameof(ICorDebugILFrame.GetIP)) { args[0] = ip; args[1] = CorDebugMappingResult.MappingResult_Exact; }
      if (name == nameof(ICorDebugFrame.GetFunctionToken)) args[0] = 0x06000001u;
      return 0;
    }).ToCorFrame(DebugKind.Debug);

    [Fact]
    public void SequencePointIsTheLastOneAtOrBeforeTheOffsetAndBelowTheTopTheCallsOne()
    {
      Assert.Equal(4, FrameAt(5).GetSequencePoint(ourSymbols, SymbolsSourceType.All, true, false).Offset);
      // A valid location passes over the hidden point to the visible line before it.
      Assert.Equal(10, FrameAt(5).GetSequencePoint(ourSymbols, SymbolsSourceType.All, true, true).StartLine);
      Assert.Equal(12, FrameAt(8).GetSequencePoint(ourSymbols, SymbolsSourceType.All, true, true).StartLine);
      // A caller's offset is its return address, after the call: the call's line is the one before it.
      Assert.Equal(10, FrameAt(8).GetSequencePoint(ourSymbols, SymbolsSourceType.All, false, true).StartLine);
      Assert.Null(FrameAt(8).GetSequencePoint(null, SymbolsSourceType.All, true, true));
    }

    [Fact]
    public void AStateMachinesAwaitIsItsStatesYieldOffset()
    {
      var stepping = new AsyncMethodSteppingInformationData([0x10, 0x30], [0x12, 0x32], []);
      Assert.Equal(0x30, AsyncUtils.GetAwaitILOffset(1, stepping, null));
      // Running (-1), finished (-2) or past the listed awaits: none.
      Assert.Equal(-1, AsyncUtils.GetAwaitILOffset(-2, stepping, null));
      Assert.Equal(-1, AsyncUtils.GetAwaitILOffset(2, stepping, null));
    }
  }
}
