/*
 * Abstract base that binds the shared interceptable action machinery to the dotTrace action
 * interceptor interface.
 */
using JetBrains.Common.Util.Shell.Actions;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;

namespace JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions
{
  public abstract class InterceptableDotTraceAction : InterceptableAction<IDotTraceActionInterceptor>
  {
    
  }
}
