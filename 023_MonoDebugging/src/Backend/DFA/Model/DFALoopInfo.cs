namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// A loop prediction met: what the loop tracker keeps of it.
  /// </summary>
  public class DFALoopInfo
  {
  }
}
