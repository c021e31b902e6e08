// Stands in for the coverage engine's filter settings as stored text.

namespace JetBrains.dotCover.Model.Interface.Settings;

public interface IFilteringSettings
{
  string GetExcludedAssembliesString();

  void SetExcludedAssembliesString(string value);

  string GetExcludedAttributesString();

  void SetExcludedAttributesString(string value);
}
