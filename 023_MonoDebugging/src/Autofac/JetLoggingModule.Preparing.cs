using System.Linq;
using Autofac;
using Autofac.Core;
using JetBrains.Util;

namespace Mono.Debugging.Autofac
{
  public partial class JetLoggingModule
  {
    /// <summary>
    /// A constructor parameter of type ILogger gets a logger named after the component's type.
    /// </summary>
    private static void OnComponentPreparing(object sender, PreparingEventArgs e)
    {
      var componentType = e.Component.Activator.LimitType;
      e.Parameters = e.Parameters.Union(new[]
      {
        new ResolvedParameter((p, _) => p.ParameterType == typeof(ILogger), (_, _) => GetLogger(componentType))
      });
    }
  }
}
