namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// The frontend's request to start execution prediction.
  /// </summary>
  public class NewDFAInfoDto
  {
  }
}
