using System.Linq;

namespace Mono.Debugging.MetadataLite.API
{
  public static class MetadataPropertyLiteEx
  {
    /// <summary>
    /// True for an explicit interface implementation (named "Interface.Property"); gives the interface's
    /// property it implements.
    /// </summary>
    public static bool IsExplicitImplementation(this IMetadataPropertyLite property, out IMetadataPropertyLite originalProperty)
    {
      originalProperty = null;
      var dot = property.Name.LastIndexOf('.');
      if (dot < 0 || property.DeclaringType == null)
        return false;

      var interfaceName = WithoutGenericPart(property.Name.Substring(0, dot), '<');
      var propertyName = property.Name.Substring(dot + 1);
      originalProperty = property.DeclaringType.ImplementedInterfaces
        .Where(type => WithoutGenericPart(type.FullName, '`') == interfaceName)
        .SelectMany(type => type.GetProperties())
        .FirstOrDefault(candidate => candidate.Name == propertyName);
      return originalProperty != null;
    }

    /// <summary>
    /// The property a virtual call of this property's getter reaches on an object of <paramref name="runtimeType"/>:
    /// the nearest override from the runtime type up; a new slot of the same name hides no further up. This property
    /// itself when none overrides it.
    /// </summary>
    public static IMetadataPropertyLite LookupVirtualPropertyLite(this IMetadataPropertyLite property, IMetadataTypeLite runtimeType)
    {
      for (var type = runtimeType; type != null && !Equals(type, property.DeclaringType); type = type.BaseType)
      {
        var candidate = type.GetProperties().FirstOrDefault(p => p.Name == property.Name && p.Getter is { IsVirtual: true, IsNewSlot: false });
        if (candidate != null)
          return candidate;
      }
      return property;
    }

    private static string WithoutGenericPart(string name, char genericStart)
    {
      var index = name.IndexOf(genericStart);
      return index < 0 ? name : name.Substring(0, index);
    }
  }
}
