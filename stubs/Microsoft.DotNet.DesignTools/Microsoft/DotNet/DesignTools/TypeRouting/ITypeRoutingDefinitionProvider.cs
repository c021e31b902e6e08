// Stands in for the designer SDK's type routing provider contract.
using System.Collections.Generic;

namespace Microsoft.DotNet.DesignTools.TypeRouting
{
  public interface ITypeRoutingDefinitionProvider
  {
    IEnumerable<TypeRoutingDefinition> GetDefinitions();
  }
}
