// Stands in for the designer SDK's mark of a type routing provider that an assembly exports.
using System;

namespace Microsoft.DotNet.DesignTools.TypeRouting
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ExportTypeRoutingDefinitionProviderAttribute : Attribute
  {
  }
}
