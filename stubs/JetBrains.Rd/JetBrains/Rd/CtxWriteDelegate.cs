// Stands in for the protocol framework's CtxWriteDelegate: writes one value to the wire.
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public delegate void CtxWriteDelegate<in T>(SerializationCtx ctx, UnsafeWriter writer, T value);
}
