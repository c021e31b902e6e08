// Stand-in for the debuggee-side helper type the debugger calls into; this assembly is the helper assembly.
namespace DebuggingHelp
{
  public static class TargetDebuggingHelper
  {
    public static readonly string AssemblyName = typeof(TargetDebuggingHelper).Assembly.GetName().Name;
  }
}
