using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.CallStacks;

namespace Mono.Debugging.Win32.Metadata
{
  /// <summary>What a Cor session's frame can see in metadata: its method, the namespaces around it, its core library's.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorRuntimeMetadataTools : IRuntimeMetadataTools<IMetadataMethod>
  {
    private readonly CorDebuggerSession mySession;

    public CorRuntimeMetadataTools(CorDebuggerSession session)
    {
      mySession = session;
    }

    public IMetadataMethod GetCurrentMetadataMethod(IStackFrame stackFrame) =>
      CorMetadataUtil.GetMetadataMethod(mySession, stackFrame.CorFrame());

    /// <summary>The namespace of the frame's method's type and each one enclosing it, which its code uses without imports.</summary>
    public ISet<IManagedImport> GetAvailableImports(IStackFrame stackFrame)
    {
      var imports = new HashSet<IManagedImport>(ManagedImportComparer.Instance);
      var ns = GetCurrentMetadataMethod(stackFrame)?.DeclaringType?.NamespaceName;
      for (; !string.IsNullOrEmpty(ns); ns = ns.Contains('.') ? ns.Substring(0, ns.LastIndexOf('.')) : null)
        imports.Add(new ManagedImport(null, ns, null, MetadataToken.Nil));
      return imports;
    }

    /// <summary>Empty while the frame's domain or its core library is not known.</summary>
    public ISet<string> GetNamespacesFromCorLib(IStackFrame stackFrame) =>
      new HashSet<string>(mySession.AppDomainsManager.GetAppDomainInfoById(stackFrame.GetAppDomainId())?.CorLib?.Metadata?.MetadataAssembly
        ?.GetTypes().Select(type => type.NamespaceName).Where(ns => ns != "") ?? Enumerable.Empty<string>());
  }
}
