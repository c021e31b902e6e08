/*
 * Typed shortcuts over component-model metadata. They find an attribute in an AttributeCollection
 * or MemberDescriptor by its type. They find a property by name and check that its type fits T.
 * They read a component's property value as T. The Try forms chain together: TryGetPropertyValue
 * calls TryGetProperty, then TryGetValue.
 */
using System;
using System.ComponentModel;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Utils
{
  static class AttributeExtension
  {
    /// <summary>
    /// The collection's type indexer may return the attribute type's default instance when none is
    /// declared, so a non-null result does not always mean the member declares the attribute.
    /// </summary>
    public static T GetAttribute<T>(this AttributeCollection attributes) where T : Attribute
    {
      return attributes[typeof(T)] as T;
    }

    public static T GetAttribute<T>(this MemberDescriptor member) where T : Attribute
    {
      return member.Attributes.GetAttribute<T>();
    }

    /// <summary>
    /// The out value is assigned inside the comparison, so it holds the found attribute on true and
    /// null on false.
    /// </summary>
    public static bool TryGetAttribute<T>(this AttributeCollection attributes, out T attribute) where T: Attribute
    {
      return null != (attribute = attributes[typeof(T)] as T);
    }

    public static bool TryGetAttribute<T>(this MemberDescriptor member, out T attribute) where T : Attribute
    {
      return member.Attributes.TryGetAttribute(out attribute);
    }

    /// <summary>
    /// Returns false either when no property has that name or when its type cannot be assigned to
    /// T. In the second case the out descriptor is still set.
    /// </summary>
    public static bool TryGetProperty<T>(this PropertyDescriptorCollection collection, string name, out PropertyDescriptor property)
    {
      property = collection[name];
      return property != null && typeof(T).IsAssignableFrom(property.PropertyType);
    }

    public static bool TryGetPropertyValue<T>(this PropertyDescriptorCollection collection, string name, object component, out T value)
    {
      if (collection.TryGetProperty<T>(name, out var propertyDescriptor))
      {
        return propertyDescriptor.TryGetValue(component, out value);
      }

      value = default(T);
      return false;
    }

    /// <summary>
    /// A null raw value fails the type test even for reference types, so it yields false with
    /// default(T).
    /// </summary>
    public static bool TryGetValue<T>(this PropertyDescriptor propertyDescriptor, object component, out T value)
    {
      var rawValue = propertyDescriptor.GetValue(component);
      if (rawValue is T typedValue)
      {
        value = typedValue;
        return true;
      }

      value = default(T);
      return false;
    }
  }
}
