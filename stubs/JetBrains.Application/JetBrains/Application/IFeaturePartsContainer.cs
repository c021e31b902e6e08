// Stands in for the host platform's container of feature parts (searches, providers) of a feature.
using System.Collections.Generic;

namespace JetBrains.Application;

public interface IFeaturePartsContainer
{
  IEnumerable<T> GetFeatureParts<T>() where T : class;
}
