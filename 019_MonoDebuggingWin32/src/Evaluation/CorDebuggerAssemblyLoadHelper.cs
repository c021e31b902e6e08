/*
 * Loading goes through the static Assembly.Load(string) of the debuggee's core library, called in
 * the debuggee on the given frame. LoadRequiredAssemblies loads each assembly the frame's module
 * references that no loaded module matches by name, and LoadLinq loads System.Linq the same way.
 * Session must be injected before either method is called, since both read its app domain manager.
 */
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>Loads assemblies into the debuggee by handing Assembly.Load calls to the runtime invocator on the frame's thread.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggerAssemblyLoadHelper : IDebuggerAssemblyLoadHelper
  {
    private readonly IMetadataLiteInvocator<ICorValue> myInvocator;
    private readonly IValueFactory<ICorValue> myValueFactory;

    [Injected] public CorDebuggerSession Session { get; protected internal set; }

    public CorDebuggerAssemblyLoadHelper(IMetadataLiteInvocator<ICorValue> invocator, IValueFactory<ICorValue> valueFactory)
    {
      myInvocator = invocator;
      myValueFactory = valueFactory;
    }

    public void LoadLinq(IStackFrame frame, IEvaluationOptions options) => Load(frame, options, "System.Linq");

    public bool LoadRequiredAssemblies(IStackFrame frame, IEvaluationOptions options)
    {
      // Loaded names are module file names without extension, so a module at C:\app\Foo.dll counts
      // as Foo; references are matched on simple name only, so a loaded assembly of another
      // version still counts as present.
      var loaded = Session.AppDomainsManager.GetAllModules().Select(module => Path.GetFileNameWithoutExtension(module.FileName)).ToHashSet();
      // The references come from the frame's assembly file on disk, not from debuggee memory; the
      // reader is disposed when the method returns.
      using var pe = new PEReader(File.OpenRead(frame.ModuleInfo.AssemblyPath.FullPath));
      var metadata = pe.GetMetadataReader();
      var missing = metadata.AssemblyReferences.Select(handle => metadata.GetAssemblyReference(handle).GetAssemblyName())
        .Where(name => !loaded.Contains(name.Name)).ToList();
      // Each missing assembly is loaded by its full name (version, culture and key token
      // included), one call per reference, in reference order.
      foreach (var name in missing)
        Load(frame, options, name.FullName);
      // True means at least one load was made; with no missing references nothing is called and
      // the result is false.
      return missing.Count > 0;
    }

    private void Load(IStackFrame frame, IEvaluationOptions options, string assemblyName)
    {
      // First throws when no loaded module is the core library.
      var corlib = Session.AppDomainsManager.GetAllModules().First(module => module.IsCorLib).Metadata.MetadataAssembly;
      var assemblyType = (IMetadataClassType) corlib.GetTypeFromQualifiedName("System.Reflection.Assembly");
      // Only the overload with a single System.String parameter is taken, so Load(AssemblyName)
      // and Load(byte[]) are passed over.
      var load = assemblyType.Type.GetMethods().First(method => method.Name == "Load" && method.IsStatic && method.Parameters is { Length: 1 } parameters &&
                                                                 parameters[0].Type.FullName == "System.String");
      // A static call with no type arguments and no instance; the only argument is a debuggee
      // string made from the assembly name.
      myInvocator.CallMethod(frame, options, new JetMetadataTypeLite(assemblyType), new JetMetadataMethodLite(load, assemblyType),
        new IMetadataTypeLite[0], null, myValueFactory.CreateString(frame, options, assemblyName));
    }
  }
}
