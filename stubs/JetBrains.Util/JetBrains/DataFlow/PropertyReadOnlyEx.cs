// Stands in for the data-flow library's read-only view of a property.
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class PropertyReadOnlyEx
{
  /// <summary>A read-only viewable property that follows this property's value for the lifetime.</summary>
  public static IReadonlyProperty<T> AsReadOnly<T>(this IProperty<T> property, Lifetime lifetime)
  {
    var view = new ViewableProperty<T>();
    property.ForEachValue(lifetime, (_, value) => view.Value = value);
    return view;
  }
}
