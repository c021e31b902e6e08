/*
 * Supplies designer serializers by priority. While no serializer is chosen yet, a type's
 * DesignerSerializerAttribute is resolved through the type resolution service, and the resulting
 * serializer is created once and cached per object type. Requests for the design-tools
 * CodeDomSerializer get a Jet serializer chosen by the kind of object. Existing member and
 * component serializers are wrapped in the project-resource serializers so resource references are
 * kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.ReSharper.Features.WinForms.Designer.JetSerializers;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Serialization;

public class JetSerializationProvider : IDesignerSerializationProvider
{
  private readonly IServiceContainer myContainer;
  private readonly ITypeResolutionService? myTypeResolutionService;
  private readonly Dictionary<Type, object> myCreatedSerializersCache;

  public JetSerializationProvider(IServiceContainer container)
  {
    myContainer = container;
    myTypeResolutionService = container.GetService<ITypeResolutionService>();
    myCreatedSerializersCache = new Dictionary<Type, object>();

  }

  public object? GetSerializer(IDesignerSerializationManager? manager, [CanBeNull] object? currentSerializer, [CanBeNull] Type? objectType, Type serializerType)
  {
    if (currentSerializer == null && objectType != null)
    {
      // One serializer instance is cached per object type, so each attribute type is created only
      // once; later lookups for that type return the cached instance when it is of the
      // serializerType asked for.
      if (myCreatedSerializersCache.TryGetValue(objectType, out object? localSpecificSerializer)
          && serializerType.IsInstanceOfType(localSpecificSerializer))
        return localSpecificSerializer;

      // Attributes are tried in order. The first whose type name resolves to a type assignable to
      // serializerType is created through its parameterless constructor and cached, and unresolved
      // or unsuitable names fall through to the rules below.
      foreach (DesignerSerializerAttribute metadataAttribute in objectType.GetCustomAttributes<DesignerSerializerAttribute>().ToArray())
      {
        if (metadataAttribute.SerializerTypeName is { } serializerTypeName)
        {
          Type? type = myTypeResolutionService!.GetType(serializerTypeName);
          if (type != null && type.IsAssignableTo(serializerType))
          {
            object instance = Activator.CreateInstance(type)!;
            myCreatedSerializersCache[objectType] = instance;

            return instance;
          }
        }
      }
    }

    if (serializerType == typeof(Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer))
      return GetCodeDomSerializer(manager, currentSerializer, objectType, serializerType);

    if (currentSerializer == null)
      return null;

    // Only property members are wrapped, and a serializer that is already wrapped is left as is,
    // so wrappers do not nest.
    if (serializerType == typeof(MemberCodeDomSerializer)
        && typeof(PropertyDescriptor).IsAssignableFrom(objectType)
        && currentSerializer is not JetProjectResourceMemberCodeDomSerializer)

      return new JetProjectResourceMemberCodeDomSerializer((MemberCodeDomSerializer)currentSerializer);

    // The component serializer is wrapped the same way, with the container passed in so the
    // wrapper can get its exception service.
    if (serializerType == typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer) && currentSerializer is not JetProjectResourceComponentCodeDomSerializer)
    {
      return new JetProjectResourceComponentCodeDomSerializer(myContainer, (CodeDomSerializer)currentSerializer);
    }

    return null;
  }

  [CanBeNull]
  private static object? GetCodeDomSerializer(IDesignerSerializationManager? manager, [CanBeNull] object? currentSerializer, [CanBeNull] Type? objectType, Type serializerType)
  {
    // Order decides the result: a null type gets the primitive serializer, components are checked
    // before enums, and enums before primitives and strings; any other type gets a new default
    // design-tools serializer on each call.
    if (currentSerializer != null)
      return null;

    if (objectType == null)
      return JetPrimitiveCodeDomSerializer.Default;

    if (typeof(IComponent).IsAssignableFrom(objectType))
      return JetComponentCodeDomSerializer.Default;

    if (typeof(Enum).IsAssignableFrom(objectType))
      return JetEnumCodeDomSerializer.Default;

    if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string))
      return JetPrimitiveCodeDomSerializer.Default;

    return new Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer();
  }
}
