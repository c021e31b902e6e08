/*
 * Maps a property name to the attributes to merge into that property's designer metadata, and
 * offers static factories for common component-model attributes so tables of such mappings read
 * compactly. Instances go to the type descriptors in JetRuntimeAttributeHelper, which rebuild
 * matching property descriptors from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes
{
  public class DesignerAttributesStorage : Dictionary<string, Attribute[]>
  {
    /// <summary>
    /// Wraps one attribute in a one-element array. Like the dictionary's own Add, it throws if the
    /// name is already present.
    /// </summary>
    public void Add(string name, Attribute attribute) => Add(name, new[] { attribute });

    public static DefaultValueAttribute DefaultValue(object value)
    {
      return new DefaultValueAttribute(value);
    }

    public static DefaultEventAttribute DefaultEvent(string name)
    {
      return new DefaultEventAttribute(name);
    }

    public static DefaultPropertyAttribute DefaultProperty(string name)
    {
      return new DefaultPropertyAttribute(name);
    }

    public static DesignerAttribute Designer<T>()
    {
      return new DesignerAttribute(typeof(T));
    }

    public static DesignerAttribute Designer(string name)
    {
      return new DesignerAttribute(name);
    }

    public static ToolboxBitmapAttribute ToolboxBitmap<T>(string name)
    {
      return new ToolboxBitmapAttribute(typeof(T), name);
    }

    public static TypeConverterAttribute TypeConverter<T>()
    {
      return new TypeConverterAttribute(typeof(T));
    }

    public static NotifyParentPropertyAttribute NotifyParentProperty(bool notifyParent = true)
    {
      return new NotifyParentPropertyAttribute(notifyParent);
    }

    public static EditorAttribute Editor<T1, T2>()
      where T2 : UITypeEditor =>
      new EditorAttribute(typeof(T1), typeof(T2));

    public static EditorAttribute Editor<T1>() =>
      new EditorAttribute(typeof(T1), typeof(UITypeEditor));

    public static EditorAttribute EditorAttribute(string typeName, string baseTypeName)
    {
      return new EditorAttribute(typeName, baseTypeName);
    }

    /// <summary>
    /// Shared table for providers built without overrides. While it stays empty, no lookup matches,
    /// so every property passes through unchanged.
    /// </summary>
    public static DesignerAttributesStorage Empty = new();
    /// <summary>
    /// Browsable(false) hides the property from the property grid, and Hidden serialization
    /// visibility keeps the designer from writing it into generated code. Every entry that uses it
    /// shares this one array instance.
    /// </summary>
    public static Attribute[] Hidden { get; } = {
      BrowsableAttribute.No,
      DesignerSerializationVisibilityAttribute.Hidden
    };
  }
}
