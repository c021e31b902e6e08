/*
 * Identifies desktop CLR sessions; the private constructor makes Instance the only object of this
 * type.
 */
using Mono.Debugging.Client;

namespace Mono.Debugging.Win32 {
  public class DesktopClrDebuggerType : CorDebuggerType {
    private DesktopClrDebuggerType() {
    }

    public static readonly DesktopClrDebuggerType Instance = new DesktopClrDebuggerType();
  }
}
