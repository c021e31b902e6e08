/*
 * Helpers that rewrite component-model metadata. Some replace entries in a designer's property
 * dictionary with descriptors carrying extra attributes. Others append type-level attributes or
 * install a TypeDescriptionProvider that wraps the provider registered before it. That provider's
 * normal descriptors rebuild each property named in its DesignerAttributesStorage with that
 * entry's attributes. Its extended descriptors hide the designer's Name extender. The table is
 * held by reference, so later changes to it affect later property queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes
{
  internal static class JetRuntimeAttributeHelper
  {
    public static void AddAttributes<T>(IDictionary properties, string propertyName, params Attribute[] attributes)
    {
      // The null check skips names the dictionary's indexer reports as absent.
      var propertyDescriptor = (PropertyDescriptor)properties[propertyName];
      if (propertyDescriptor != null)
        properties[propertyName] = TypeDescriptor.CreateProperty(typeof(T), propertyDescriptor, attributes);
    }

    public static void AddAttributes<T>(IDictionary properties, Dictionary<string, Attribute[]> attributesToAdd)
    {
      foreach (var (propertyName, attributes) in attributesToAdd)
      {
        var propertyDescriptor = (PropertyDescriptor)properties[propertyName];
        if (propertyDescriptor != null)
          properties[propertyName] = TypeDescriptor.CreateProperty(typeof(T), propertyDescriptor, attributes);
      }
    }

    public static void AddAttributes<T>(params Attribute[] attributes)
    {
      AddAttributes(typeof(T), attributes);
    }

    public static void AddAttributes(Type type, params Attribute[] attributes)
    {
      TypeDescriptor.AddAttributes(type, attributes);
    }

    /// <summary>
    /// Shadowing recreates each descriptor with the designer type as its component type. Value
    /// access is then redirected to the component's designer, which must declare a property of the
    /// same name. With no extra attributes, the shadow keeps only the original ones.
    /// </summary>
    public static void CreateShadowProperties<TTarget>(IDictionary properties, params string[] propertyNames)
      where TTarget : ComponentDesigner
    {
      CreateShadowProperties<TTarget>(properties, Array.Empty<Attribute>(), propertyNames);
    }

    private static void CreateShadowProperties<TTarget>(IDictionary properties, Attribute[] attributes, params string[] propertyNames)
      where TTarget : ComponentDesigner
    {
      foreach (var propertyName in propertyNames)
      {
        var oldPropertyDescriptor = (PropertyDescriptor)properties[propertyName];
        if (oldPropertyDescriptor != null)
          properties[propertyName] = TypeDescriptor.CreateProperty(typeof(TTarget), oldPropertyDescriptor, attributes);
      }
    }

    /// <summary>
    /// The current provider is read before AddProvider, so the new one wraps it. TypeDescriptor
    /// consults the newest provider first.
    /// </summary>
    public static void OverrideTypeDescriptor<T>(DesignerAttributesStorage bindingSourcePropertyAttributes)
    {
      TypeDescriptor.AddProvider(new TypeDescriptorOverridingAttributesProvider<T>(
        TypeDescriptor.GetProvider(typeof(T)), 
        bindingSourcePropertyAttributes), 
        typeof(T));
    }

    public static void OverrideTypeDescriptor<T>()
    {
      TypeDescriptor.AddProvider(new TypeDescriptorOverridingAttributesProvider<T>(
          TypeDescriptor.GetProvider(typeof(T))), 
        typeof(T));
    }
  }

  public class PropertyOverridingTypeDescriptor<T> : CustomTypeDescriptor
  {
    /// <summary>
    /// Shared with the owning provider. Each property whose name is a key gets that key's
    /// attributes merged in.
    /// </summary>
    private readonly DesignerAttributesStorage myAttributes;

    public PropertyOverridingTypeDescriptor(ICustomTypeDescriptor parent, DesignerAttributesStorage attributes)
      : base(parent)
    {
      myAttributes = attributes;
    }

    /// <summary>
    /// Builds a new collection on every call, in the original order. Table names with no matching
    /// property are ignored.
    /// </summary>
    public PropertyDescriptorCollection GetPropertiesImpl(PropertyDescriptorCollection descriptorCollection)
    {
      var descriptors = new List<PropertyDescriptor>(descriptorCollection.Count);
      foreach (PropertyDescriptor propertyDescriptor in descriptorCollection)
      {
        if (myAttributes.TryGetValue(propertyDescriptor.Name, out var attributes))
        {
          var newDescriptor = TypeDescriptor.CreateProperty(typeof(T), propertyDescriptor, attributes);
          descriptors.Add(newDescriptor);
        }
        else
        {
          descriptors.Add(propertyDescriptor);
        }
      }

      return new PropertyDescriptorCollection(descriptors.ToArray());
    }

    public override PropertyDescriptorCollection GetProperties()
    {
      var properties = base.GetProperties();
      return GetPropertiesImpl(properties);
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
    {
      return GetPropertiesImpl(base.GetProperties(attributes));
    }
  }

  public class TypeDescriptorOverridingAttributesProvider<T> : TypeDescriptionProvider
  {
    private readonly DesignerAttributesStorage myAttributes;
    private readonly TypeDescriptionProvider myProvider;

    public TypeDescriptorOverridingAttributesProvider(TypeDescriptionProvider provider)
      : this(provider, DesignerAttributesStorage.Empty)
    {
    }

    public TypeDescriptorOverridingAttributesProvider(TypeDescriptionProvider provider, DesignerAttributesStorage attributes)
    {
      myProvider = provider;
      myAttributes = attributes;
    }

    /// <summary>
    /// Each request wraps a fresh parent descriptor. The instance is null for type-only queries.
    /// </summary>
    public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object? instance)
    {
      return new PropertyOverridingTypeDescriptor<T>(myProvider.GetTypeDescriptor(objectType, instance), myAttributes);
    }

    /// <summary>
    /// Extended descriptors always get the name-hiding wrapper, whatever the table holds.
    /// </summary>
    public override ICustomTypeDescriptor GetExtendedTypeDescriptor(object instance)
    {
      return new HideDesignerNameTypeDescriptor(myProvider.GetExtendedTypeDescriptor(instance));
    }
  }
}
