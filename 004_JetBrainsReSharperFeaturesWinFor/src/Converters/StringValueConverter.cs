/*
 * Converts a string property to and from text. A string passes through as is, a null value shows
 * as empty text, and any other type falls back to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Converters
{
  /// <summary>
  /// Edits a string property as text; an empty text stands for no value.
  /// </summary>
  public class StringValueConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value as string ?? base.ConvertFrom(context, culture, value);

    /// <summary>
    /// A null value converted to string yields string.Empty, not null.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
      destinationType == typeof(string) ? value as string ?? string.Empty : base.ConvertTo(context, culture, value, destinationType);
  }
}
