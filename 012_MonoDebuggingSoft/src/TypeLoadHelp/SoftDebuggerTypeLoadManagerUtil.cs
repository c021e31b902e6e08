using Mono.Debugging.Client;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  public static class SoftDebuggerTypeLoadManagerUtil
  {
    /// <summary>
    /// A line breakpoint needs the types with code in its file; a catchpoint its exception type; a method breakpoint
    /// its declaring type. The runtime names a nested type with '/' after its outer type, where CLR names have '+'.
    /// </summary>
    public static void ProcessBreakEvent(SoftDebuggerTypeLoadFilterBuilder builder, BreakEvent breakEvent)
    {
      switch (breakEvent)
      {
        case LineBreakpoint lineBreakpoint:
          builder.AddSourceFile(lineBreakpoint.FileName.ShortName.Name);
          break;
        case Catchpoint catchpoint:
          builder.AddTypeName(catchpoint.ExceptionName.Replace('+', '/'));
          break;
        case MethodBreakpoint methodBreakpoint:
          builder.AddTypeName(methodBreakpoint.ClrTypeName.Replace('+', '/'));
          break;
      }
    }
  }
}
