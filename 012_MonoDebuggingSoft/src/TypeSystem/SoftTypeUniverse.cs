using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.CallStacks;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.TypeSystem
{
  /// <summary>
  /// The debuggee's types as the soft debugger's runtime reports them: looked up by name through the runtime, and reified
  /// over their type mirrors.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftTypeUniverse : TypeUniverseBase<Value>
  {
    private readonly SoftDebuggerSession mySession;

    public SoftTypeUniverse(SoftDebuggerSession session)
    {
      mySession = session;
    }

    public IReifiedType GetReifiedType(TypeMirror type) =>
      type == null ? null : new SoftReifiedType(type, this, ValueServices, Invocator, DebuggingHelper);

    public override IReifiedType GetReifiedType(ulong appDomain, IMetadataTypeLite metadataType) =>
      GetReifiedType(((SoftMetadataTypeLite) metadataType).TypeMirror);

    /// <summary>The runtime answers for all its domains; a type of the frame's assembly wins over one of the same name elsewhere.</summary>
    public override IMetadataTypeLite GetTypeByFullName(IStackFrame frame, string fullName)
    {
      var types = mySession.VirtualMachine.GetTypes(fullName, false);
      var assembly = frame?.GetSoftFrame().Method.DeclaringType.Assembly;
      return (types.FirstOrDefault(type => type.Assembly == assembly) ?? types.FirstOrDefault())?.ToLite();
    }

    public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataType parsedTypeName) =>
      GetTypeByFullName(frame, parsedTypeName.FullName);

    public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(ulong appDomainId, IMetadataType parsedTypeName) =>
      GetTypeByFullName(null, parsedTypeName.FullName);

    protected override bool IsTypeInitialized(IReifiedType reifiedType) => ((SoftReifiedType) reifiedType).TypeMirror.IsInitialized;

    /// <summary>The runtime itself tells whether a type's static constructor ran.</summary>
    protected override void MarkTypeInitialized(IReifiedType reifiedType)
    {
    }
  }
}
