/*
 * Holds one string constant, a prefix for generated assembly names.
 */
namespace Mono.Debugging.Evaluation
{
  public static class SyntheticModulesNameUtil
  {
    public const string LambdaAssemblyNamePrefix = "___GeneratedEvaluationAssembly___";
  }
}
