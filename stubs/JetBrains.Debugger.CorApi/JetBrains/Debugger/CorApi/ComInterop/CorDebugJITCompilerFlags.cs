// Stand-in for the CLR debugging API enumeration CorDebugJITCompilerFlags: the members the engine names.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugJITCompilerFlags
  {
    CORDEBUG_JIT_DEFAULT,
    CORDEBUG_JIT_DISABLE_OPTIMIZATION,
    CORDEBUG_JIT_ENABLE_ENC,
  }
}
