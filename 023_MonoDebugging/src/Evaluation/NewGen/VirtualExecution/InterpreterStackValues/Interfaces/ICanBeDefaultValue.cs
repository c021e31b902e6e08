namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  /// <summary>
  /// A value brtrue/brfalse can test: zero, false and null are its default.
  /// </summary>
  public interface ICanBeDefaultValue
  {
    bool IsDefaultValue { get; }
  }
}
