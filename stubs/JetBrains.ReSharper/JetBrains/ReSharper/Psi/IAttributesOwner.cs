// Stands in for the IDE code model's element that carries attributes.
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.ReSharper.Psi;

public interface IAttributesOwner : IDeclaredElement
{
  IList<IAttributeInstance> GetAttributeInstances(IClrTypeName clrName, AttributesSource attributesSource);
}
