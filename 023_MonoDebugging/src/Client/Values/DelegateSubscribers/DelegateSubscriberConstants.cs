/*
 * Shared node names for delegate views, plus one method formatting setup that uses type aliases
 * and omits parameters.
 */
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.Client.Values.DelegateSubscribers
{
  public class DelegateSubscriberConstants
  {
    public const string SubscribersNodeName = "Subscribers";
    public const string CapturedVariablesNodeName = "Captured variables";

    internal static readonly IMethodFormattingOptions MethodFormattingOptions = new MethodFormattingOptions
    {
      UseTypeAliases = true,
      IgnoreParameters = true
    };
  }
}
