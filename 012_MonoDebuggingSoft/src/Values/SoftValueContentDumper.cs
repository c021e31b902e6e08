/*
 * Binds the shared value content dumper to Soft debugger values as a session component.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Values.ValueDump;

namespace Mono.Debugging.Soft.Values
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftValueContentDumper : ValueContentDumper<Value>
  {

  }
}
