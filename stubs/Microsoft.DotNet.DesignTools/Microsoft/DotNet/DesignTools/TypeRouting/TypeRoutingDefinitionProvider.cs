// Stands in for the designer SDK's type routing provider base: builds the definitions that send a designer's name to a type of this process.
using System.Collections.Generic;

namespace Microsoft.DotNet.DesignTools.TypeRouting
{
  public abstract class TypeRoutingDefinitionProvider : ITypeRoutingDefinitionProvider
  {
    public abstract IEnumerable<TypeRoutingDefinition> GetDefinitions();

    protected static TypeRoutingDefinition RerouteDesigner<TDesigner>(string designerTypeName) =>
      new TypeRoutingDefinition("Designer", designerTypeName, typeof(TDesigner));
  }
}
