using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// An expression compiled in a type of the debuggee (a DebuggerDisplay part): run in that type's
  /// module with the object it is shown for as this.
  /// </summary>
  public class TypeExecutionData<TValue> : ExecutionDataBase where TValue : class
  {
    public TypeExecutionData(IMetadataMethod method, IMethodBody methodBody, byte[] assembly, IModuleInfo module,
      TValue thisObject) : base(method, methodBody, assembly)
    {
      Module = module;
      ThisObject = thisObject;
    }

    public IModuleInfo Module { get; }
    public TValue ThisObject { get; }
  }
}
