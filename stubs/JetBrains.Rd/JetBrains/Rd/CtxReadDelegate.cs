// Stands in for the protocol framework's CtxReadDelegate: reads one value from the wire.
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public delegate T CtxReadDelegate<out T>(SerializationCtx ctx, UnsafeReader reader);
}
