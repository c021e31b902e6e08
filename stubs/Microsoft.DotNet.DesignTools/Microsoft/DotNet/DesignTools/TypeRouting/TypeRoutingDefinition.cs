// Stands in for the designer SDK's type routing definition: sends a type name of a given kind to a type of this process.
using System;

namespace Microsoft.DotNet.DesignTools.TypeRouting
{
  public class TypeRoutingDefinition
  {
    public TypeRoutingDefinition(string kind, string typeName, Type targetType)
    {
      Kind = kind;
      TypeName = typeName;
      TargetType = targetType;
    }

    public string Kind { get; }

    public string TypeName { get; }

    public Type TargetType { get; }
  }
}
