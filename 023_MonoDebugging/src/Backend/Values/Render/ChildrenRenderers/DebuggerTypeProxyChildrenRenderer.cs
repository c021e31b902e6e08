using System.Collections.Generic;
using System.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.ChildrenRenderers
{
  /// <summary>
  /// Shows a value through the proxy type its [DebuggerTypeProxy] names.
  /// </summary>
  [DebuggerSessionComponent]
  public class DebuggerTypeProxyChildrenRenderer<TValue> where TValue : class
  {
    [Injected] public IValueServicesFacade<TValue> ValueServices { get; set; }

    /// <summary>A proxy shows its public members, and is not proxied again.</summary>
    public static IPresentationOptions PatchOptionsForDebuggerTypeProxyPresentation(IPresentationOptions options) =>
      options.WithOverridden(x =>
      {
        x.EvaluateDebuggerTypeProxy = false;
        x.NonPublicMembers = false;
      });

    /// <summary>A new object of <paramref name="type"/>'s proxy type, made in the debuggee around the role's value.</summary>
    public IValue CreateProxy(IObjectValueRole<TValue> role, IMetadataTypeLite type)
    {
      var frame = role.ValueReference.OriginatingFrame;
      var options = frame.DebuggerSession.EvaluationOptions;
      var proxyType = type.GetProxyType(frame, Logging.Logger.GetLogger(GetType()));
#pragma warning disable CS0618 // the factory's one way to run a constructor
      var proxy = ValueServices.ValueFactory.CreateObjectWithConstructorIfNeeded(frame, options, proxyType, [role.ValueReference.GetValue(options)]);
#pragma warning restore CS0618
      return new SimpleValueReference<TValue>(proxy, frame, ValueServices.RoleFactory).ToValue(ValueServices);
    }

    /// <summary>The members of the role's value's proxy, as a proxy is shown.</summary>
    public IEnumerable<IValueEntity> GetChildren2(IObjectValueRole<TValue> role, IMetadataTypeLite type, IPresentationOptions options,
      IUserDataHolder holder, CancellationToken token) =>
      CreateProxy(role, type).GetChildren(PatchOptionsForDebuggerTypeProxyPresentation(options), token);
  }
}
