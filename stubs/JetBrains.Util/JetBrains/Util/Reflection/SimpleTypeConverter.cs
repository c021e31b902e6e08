// Stands in for the platform's type converter for types written as a string: parsed by their string constructor, written by ToString.
using System;
using System.ComponentModel;
using System.Globalization;

namespace JetBrains.Util.Reflection;

public class SimpleTypeConverter<T> : TypeConverter
{
  public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

  public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
    Activator.CreateInstance(typeof(T), (string)value);
}
