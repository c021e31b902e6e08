// Stands in for the protocol framework's way of writing a model's property values with the model itself.
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  internal interface IRdInlineValue
  {
    void WriteValue(SerializationCtx ctx, UnsafeWriter writer);

    void ReadValue(SerializationCtx ctx, UnsafeReader reader);
  }
}
