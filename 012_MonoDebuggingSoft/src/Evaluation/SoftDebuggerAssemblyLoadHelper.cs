/*
 * Makes the debuggee load assemblies by invoking the runtime's own Assembly.Load(string) on the
 * paused frame's thread. LoadLinq asks for one fixed assembly name. LoadRequiredAssemblies reads
 * the frame's assembly file with Cecil, compares its references by simple name with what the
 * frame's domain holds, and loads each one that is absent. Both go through Load, which finds the
 * method in the domain's core library.
 */
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Soft.CallStacks;

namespace Mono.Debugging.Soft.Evaluation
{
  /// <summary>Loads assemblies into the frame's domain by calling Assembly.Load on the frame's thread.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggerAssemblyLoadHelper : IDebuggerAssemblyLoadHelper
  {
    public void LoadLinq(IStackFrame frame, IEvaluationOptions options) =>
      Load(frame.GetSoftFrame(), "System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

    public bool LoadRequiredAssemblies(IStackFrame frame, IEvaluationOptions options)
    {
      var softFrame = frame.GetSoftFrame();
      // Names are compared by simple name only, so a loaded assembly of another version still
      // counts as present.
      var loaded = softFrame.Domain.GetAssemblies().Select(assembly => assembly.GetName().Name).ToHashSet();
      using var module = Mono.Cecil.ModuleDefinition.ReadModule(softFrame.Method.DeclaringType.Assembly.Location);
      var missing = module.AssemblyReferences.Where(reference => !loaded.Contains(reference.Name)).ToList();
      foreach (var reference in missing)
        Load(softFrame, reference.FullName);
      // True only when at least one load was attempted; an empty missing list gives false.
      return missing.Count > 0;
    }

    private static void Load(StackFrame frame, string assemblyName)
    {
      var assemblyType = frame.Domain.Corlib.GetType("System.Reflection.Assembly");
      // Picks the first Load overload whose single parameter is System.String; First throws if
      // none matches.
      var load = assemblyType.GetMethods().First(method => method.Name == "Load" && method.GetParameters() is { Length: 1 } parameters && parameters[0].ParameterType.FullName == "System.String");
      // The name is created as a string in the frame's domain, and the static method runs on the
      // frame's thread, so the load happens inside the debuggee.
      assemblyType.InvokeMethod(frame.Thread, load, new Value[] { frame.Domain.CreateString(assemblyName) });
    }
  }
}
