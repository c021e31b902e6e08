/*
 * Property selector for PropertiesAutowired that injects only properties marked Injected. It keeps
 * no state, so the one shared Instance serves every registration.
 */
using System.Reflection;
using Autofac.Core;

namespace Mono.Debugging.Autofac
{
  public class MarkedPropertiesSelector : IPropertySelector
  {
    public static readonly MarkedPropertiesSelector Instance = new MarkedPropertiesSelector();

    public bool InjectProperty(PropertyInfo propertyInfo, object instance) =>
      propertyInfo.GetCustomAttribute<InjectedAttribute>() != null;
  }
}
