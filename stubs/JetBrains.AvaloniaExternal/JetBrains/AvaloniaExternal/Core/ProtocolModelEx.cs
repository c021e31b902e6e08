// Stands in for the UI host core's model binding: a top-level model is identified and bound right under a protocol by its link name.
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Core
{
  public static class ProtocolModelEx
  {
    public static void BindProtocolModel(this RdBindableBase model, IProtocol protocol, string link, Lifetime lifetime, ILogger logger)
    {
      model.Identify(protocol.Identities, RdId.Root.Mix(link));
      model.Bind(lifetime, protocol, link);
      JetBrains.Diagnostics.LogEx.Verbose(logger, $"{model.GetType().Name} bound as {link} on {protocol.Name}");
    }

    /// <summary>The link a model is bound under on both ends: the name of the [RdRpc] interface it implements, else its type's name.</summary>
    public static string LinkOf(System.Type modelType) =>
      System.Array.Find(modelType.GetInterfaces(), i => System.Attribute.IsDefined(i, typeof(JetBrains.Rd.Reflection.RdRpcAttribute)))?.Name ?? modelType.Name;
  }
}
