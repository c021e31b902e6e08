namespace Mono.Debugging.Evaluation.NewGen.Compilation.TypeParameters
{
  /// <summary>
  /// The type arguments of the frame an expression is compiled for.
  /// </summary>
  public class TypeArguments
  {
  }
}
