// Stands in for the IDE backend's registry of the frontend's text attribute keys by highlighter attribute id.
using JetBrains.Rider.Model;

namespace JetBrains.RdBackend.Common.Features.Daemon.Registration;

public interface IRiderHighlighterRegistry
{
  TextAttributesKeyModel? GetTextAttributesKeyModel(string attributeId);

  HighlighterPropertiesModel? GetPropertiesOrDefault(string attributeId);
}
