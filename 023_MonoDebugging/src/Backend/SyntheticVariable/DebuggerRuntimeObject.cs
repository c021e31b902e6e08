namespace Mono.Debugging.Backend.SyntheticVariable
{
  /// <summary>
  /// A variable the debugger created in the debuggee, with the C# name of its type.
  /// </summary>
  public class DebuggerRuntimeObject
  {
    public DebuggerRuntimeObject(string typeName, string variableName)
    {
      TypeName = typeName;
      VariableName = variableName;
    }

    public string TypeName { get; }

    public string VariableName { get; }
  }
}
