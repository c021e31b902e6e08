/*
 * Registers a shell component that does nothing by default: the entity-use notification and the
 * pre-execution hook are empty virtual methods, and interceptor priority is fixed at zero.
 */
using System;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class DotTraceEvaluationTrackerFacadeBase : IDotTraceEvaluationTrackerFacade, IDotTraceActionInterceptor, IActionInterceptor
  {
    public virtual void FireEntityUsed()
    {
    }

    public int Priority => 0;

    public virtual void DoBeforeExecute(Type actionType)
    {
    }
  }
}
