using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// What an executor runs: the compiled expression's method, its body and the assembly that holds it.
  /// </summary>
  public abstract class ExecutionDataBase
  {
    protected ExecutionDataBase(IMetadataMethod method, IMethodBody methodBody, byte[] assembly)
    {
      Method = method;
      MethodBody = methodBody;
      Assembly = assembly;
    }

    public IMetadataMethod Method { get; }

    public IMethodBody MethodBody { get; }

    public byte[] Assembly { get; }
  }
}
