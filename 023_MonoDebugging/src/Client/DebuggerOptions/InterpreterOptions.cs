/*
 * Default is one shared instance, so setting Hook_DFAHelperMethods on it changes it for every
 * holder.
 */
namespace Mono.Debugging.Client.DebuggerOptions
{
  public class InterpreterOptions : IInterpreterOptions
  {
    public static readonly InterpreterOptions Default = new InterpreterOptions();

    public bool Hook_DFAHelperMethods { get; set; }
  }
}
