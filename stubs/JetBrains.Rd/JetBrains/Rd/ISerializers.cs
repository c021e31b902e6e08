// Stands in for the protocol framework's ISerializers: the registry of readers and writers for polymorphic values.
using System;
using JetBrains.Serialization;

namespace JetBrains.Rd
{
  public interface ISerializers
  {
    void Register<T>(CtxReadDelegate<T> reader, CtxWriteDelegate<T> writer, long? predefinedType = null);

    void RegisterToplevelOnce(Type toplevelType, Action<ISerializers> registerDeclaredTypesSerializers);

    T Read<T>(SerializationCtx ctx, UnsafeReader reader);

    void Write<T>(SerializationCtx ctx, UnsafeWriter writer, T value);
  }
}
