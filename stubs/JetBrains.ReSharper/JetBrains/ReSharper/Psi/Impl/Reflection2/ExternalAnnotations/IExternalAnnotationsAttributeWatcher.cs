// Stands in for the IDE code model's watcher that names the attributes external annotations may add.
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.ReSharper.Psi.Impl.Reflection2.ExternalAnnotations;

public interface IExternalAnnotationsAttributeWatcher
{
  IEnumerable<IClrTypeName> AttributeClrNamesToWatch { get; }
}
