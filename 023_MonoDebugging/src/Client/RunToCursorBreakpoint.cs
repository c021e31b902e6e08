/*
 * Run-to-cursor variants of the line and method breakpoints, which differ from their bases only in
 * the prefix their ToString adds. The line variant always passes false for both the solution-file
 * flag and the multi-method flag.
 */
using JetBrains.Lifetimes;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.Client
{
  public sealed class RunToCursorBreakpoint : LineBreakpoint
  {
    public RunToCursorBreakpoint(Lifetime lifetime, IUserDebugPath fileName, int line, int column) : base(lifetime,
      fileName, line, column, false, false)
    {
    }

    public override string ToString()
    {
      return "Run to cursor breakpoint: " + base.ToString();
    }
  }

  public class RunToCursorMethodBreakpoint : MethodBreakpoint
  {
    public RunToCursorMethodBreakpoint(Lifetime lifetime, string clrTypeName, string methodName) : base(lifetime, clrTypeName, methodName)
    {
    }

    public override string ToString()
    {
      return "Run to cursor method breakpoint: " + base.ToString();
    }
  }
}
