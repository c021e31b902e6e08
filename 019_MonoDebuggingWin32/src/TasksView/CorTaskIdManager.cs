/*
 * Supplies the CorDebug-specific parts of task id handling: finding a task's app domain and
 * writing an assigned id back into the debuggee. The domain lookup walks from the task's type to
 * its app domain. When that yields zero, it falls back to the single non-zero known domain.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.HeapView;
using Mono.Debugging.Win32.MetadataLite;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Values;
using System.Linq;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Win32.TasksView;

// ReSharper disable once InconsistentNaming
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorTaskIdManager : TaskIdManager<ICorValue>
{
  private readonly CorAppDomainsManager myAppDomainsManager;

  public CorTaskIdManager(
    [NotNull] CorDebuggerSession corDebuggerSession,
    [NotNull] ITypeUniverse typeUniverse,
    [NotNull] CorAppDomainsManager appDomainsManager,
    [NotNull] BestFrameSelector frameSelector,
    [NotNull] CorValueFactory valueFactory) : base(corDebuggerSession, typeUniverse, frameSelector, valueFactory)
  {
    myAppDomainsManager = appDomainsManager;
  }

  protected override ulong GetAppDomainId(TaskDecorator<ICorValue> task)
  {
    var domainId = GetAppDomainIdForTask(task);
    // Zero is treated as "no domain found", which triggers the fallback.
    if (domainId == 0)
      return GetAppDomainIdUsingWorkaround();
    
    return domainId;
  }

  protected override void SetTaskId(TaskDecorator<ICorValue> task, int id, IStackFrame frame)
  {
    // For a field on the heap, the id is written straight into debuggee memory at the field's
    // exact address. Only other kinds of reference go to the base implementation.
    if (task.GetIdFieldReference() is CorHeapFieldReference corHeapReference)
    {
      var idAddress = corHeapReference.ExactValueAddress;
      var corProcess = corHeapReference.Process.QueryInterface<ICorDebugProcess>();
      corProcess.WriteValueToMemory(idAddress, id);
      return;
    }
    
    base.SetTaskId(task, id, frame);
  }

  private static ulong GetAppDomainIdForTask(TaskDecorator<ICorValue> task)
  {
    // The cast assumes the task's reified type is a CorReifiedType; any other type throws
    // InvalidCastException.
    var taskClass = ((CorReifiedType)task.ReifiedType).CorType.GetClass();
    var module = taskClass.GetModule();
    var assembly = module.GetAssembly();
    var domain = assembly.GetAppDomain();

    return domain.GetID();
  }

  private ulong GetAppDomainIdUsingWorkaround()
  {
    // Example: domains with ids 0 and 1 leave [1], so 1 is returned. Ids 1 and 2, or no non-zero
    // ids, give a count other than one, so 0 is returned.
    var domains = myAppDomainsManager.GetAllAppDomains().Where(x => x.Id != 0).ToArray();
    if (domains.Length != 1)
      return 0;
    
    return domains.First().Id;
  }
}
