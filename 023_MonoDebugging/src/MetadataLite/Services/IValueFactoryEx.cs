using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.Services
{
  public static class IValueFactoryEx
  {
    /// <summary>
    /// A debuggee value for a constant as metadata holds it: null as a null reference of the type, a string, a decimal or a
    /// primitive (an enum's constant is its underlying primitive).
    /// </summary>
    public static TValue CreateSimple<TValue>([NotNull] IValueFactory<TValue> factory, IStackFrame frame, IValueFetchOptions options,
      [CanBeNull] object value, [NotNull] IMetadataTypeLite type)
    {
      switch (value)
      {
        case null: return factory.CreateNullReference(frame, options, type);
        case string s: return factory.CreateString(frame, options, s);
        case decimal d: return factory.CreateDecimal(frame, options, d);
        default: return factory.CreatePrimitive(frame, options, value);
      }
    }
  }
}
