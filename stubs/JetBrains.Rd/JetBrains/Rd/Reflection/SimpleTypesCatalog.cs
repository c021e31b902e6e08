// Stands in for the protocol framework's types catalog: registers each added type's reflection serializers up front.
using System;

namespace JetBrains.Rd.Reflection
{
  public class SimpleTypesCatalog : ITypesCatalog
  {
    private readonly ReflectionSerializers mySerializers;

    public SimpleTypesCatalog(ReflectionSerializers serializers)
    {
      mySerializers = serializers;
    }

    public void AddType(Type type) => mySerializers.GetOrRegisterSerializerPair(type, true);
  }
}
