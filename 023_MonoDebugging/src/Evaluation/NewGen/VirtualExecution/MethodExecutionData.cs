using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// An expression compiled in a method of the debuggee: run in that method's module, against the
  /// paused frame of the method with this token.
  /// </summary>
  public class MethodExecutionData : ExecutionDataBase
  {
    public MethodExecutionData(MetadataLoader metadataLoader, IMetadataMethod method, IMethodBody methodBody,
      byte[] assembly, IModuleInfo module, MetadataToken methodToken) : base(method, methodBody, assembly)
    {
      MetadataLoader = metadataLoader;
      Module = module;
      MethodToken = methodToken;
    }

    public MetadataLoader MetadataLoader { get; }
    public IModuleInfo Module { get; }
    public MetadataToken MethodToken { get; }
  }
}
