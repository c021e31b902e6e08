using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A debugger variable (an alias such as $exception or one the user made), read and written by name.
  /// </summary>
  public class SyntheticStackValue : InterpreterStackValueBase
  {
    private IInterpreterStackValue myValue;

    public SyntheticStackValue(string alias, IMetadataType type, IInterpreterStackValue value, bool isReadOnlyView) : base(type)
    {
      Alias = alias;
      myValue = value;
      IsReadOnlyView = isReadOnlyView;
    }

    public string Alias { get; }

    public bool IsReadOnlyView { get; }

    public override IInterpreterStackValue GetStackValue() => myValue;

    public override void SetValue(IInterpreterStackValue value) => myValue = value;
  }
}
