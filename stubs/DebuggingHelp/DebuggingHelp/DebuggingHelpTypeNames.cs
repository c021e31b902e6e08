// Stand-in for the debuggee-side helper assembly's names of its types, as the debugger looks them up.
namespace DebuggingHelp
{
  public static class DebuggingHelpTypeNames
  {
    public static readonly string TargetDebuggingHelperType = typeof(TargetDebuggingHelper).FullName;
  }
}
