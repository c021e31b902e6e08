// Stands in for the UI framework's markup extension base: gives the value computed for the target object and property.
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Markup.Xaml;

namespace JetBrains.UI.Avalonia.MarkupExtensions
{
  public abstract class MarkupExtensionBase : MarkupExtension
  {
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
      var propertyType = (target?.TargetProperty as AvaloniaProperty)?.PropertyType;
      return GetValue(target?.TargetObject as AvaloniaObject, propertyType, new Dictionary<object, object>());
    }

    protected abstract object GetValue(AvaloniaObject targetObject, Type targetPropertyType, IDictionary<object, object> affectingValues);
  }
}
